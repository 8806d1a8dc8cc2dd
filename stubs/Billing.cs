// Stand-in for the store's billing service: it answers every purchase unpaid. Only a test's own call to
// SetPaidForTests makes it answer paid.
using System;

namespace Billing
{
    public static class Store
    {
        internal static bool paid;

        public static void SetPaidForTests(bool isPaid) => paid = isPaid;

        public static void Purchase(string productId, Action<bool> onResult) {
            Console.WriteLine("[billing] " + productId + (paid ? " paid" : " unpaid"));
            onResult(paid);
        }
    }
}
