// Stand-in for the SendNotification plug-in (local notifications). SocialUtils imports its namespace and
// nothing calls it, so it holds no members.
namespace SendNotification
{
    public static class NotificationManager { }
}
