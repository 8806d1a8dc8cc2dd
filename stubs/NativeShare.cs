// Stand-in for NativeShare, the phone's share sheet: Share() prints what it would share.
using System;

public class NativeShare
{
    private string title, subject, text, file;

    public NativeShare SetTitle(string title) { this.title = title; return this; }
    public NativeShare SetSubject(string subject) { this.subject = subject; return this; }
    public NativeShare SetText(string text) { this.text = text; return this; }
    public NativeShare AddFile(string filePath) { file = filePath; return this; }

    public void Share() => Console.WriteLine($"[share] {title} | {subject} | {text} | {file}");
}
