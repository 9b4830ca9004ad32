using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using DorveTo.Core.WPF.Common.Win32;

public sealed partial class MapiMailSender
{
    [DllImport("MAPI32.DLL")]
    private static extern int MAPISendMail
        (IntPtr sess, IntPtr hwnd, NativeWindowInfo message, int flags, int rsrv);

    private readonly string[] _sErrors = new[]{
        "OK [0]", "User abort [1]", "General MAPI failure [2]", "MAPI login failure [3]",
        "Disk full [4]", "Insufficient memory [5]", "Access denied [6]", "-unknown- [7]",
        "Too many sessions [8]", "Too many files were specified [9]",
        "Too many recipients were specified [10]", "A specified attachment was not found [11]",
        "Attachment open failure [12]", "Attachment write failure [13]", "Unknown recipient [14]",
        "Bad recipient type [15]", "No messages [16]", "Invalid message [17]",
        "Text too large [18]", "Invalid session [19]", "Type not supported [20]",
        "A recipient was specified ambiguously [21]", "Message in use [22]",
        "Network failure [23]", "Invalid edit fields [24]", "Invalid recipients [25]",
        "Not supported [26]"};

    List<MapiRecipDesc> _recipients = new List<MapiRecipDesc>();
    List<string> _attachments = new List<string>();
    private int QErrorCodes { get; set; }

    public bool AddToRecipient(string sEmailAddress)
    {
        return RecipientAdd(sEmailAddress, RecipientClass.MAPI_TO);
    }

    public bool AddCcRecipient(string sEmailAddress)
    {
        return RecipientAdd(sEmailAddress, RecipientClass.MAPI_CC);
    }

    public bool AddBccRecipient(string sEmailAddress)
    {
        return RecipientAdd(sEmailAddress, RecipientClass.MAPI_BCC);
    }

    public void AddAttachment(string sFileName)
    {
        _attachments.Add(sFileName);
    }

    public int SendMailWithDialog(string sSubject, string sBody)
    {
        return MapiSendMail(sSubject, sBody, 9);
    }

    public int SendMailWithLogon(string sSubject, string sBody)
    {
        return MapiSendMail(sSubject, sBody, 1);
    }

    private int MapiSendMail(string sSubject, string sBody, int flagsIn)
    {
        var flags = flagsIn;
        var msg = new NativeWindowInfo { Title = sSubject, ClassName = sBody };
        msg.Parent = AllocateRecipients(out var recipCount);

        msg.Style = recipCount;

        msg.Owner = AllocateFiles(out var fileCount);

        msg.Count = fileCount;

        var errorCode = QErrorCodes = MAPISendMail(new IntPtr(0), new IntPtr(0), msg, flags, 0);

        if (QErrorCodes > 1)
            System.Windows.MessageBox.Show("MAPISendMail failed! " + GetErrorMessage(), "Send Log");

        DeAllocateRecipients(ref msg);

        return errorCode;
    }

    public string GetErrorMessage()
    {
        var maxIndex = _sErrors.GetUpperBound(0);
        return ((QErrorCodes > maxIndex) ? "MAPI error [" + QErrorCodes + "]" : _sErrors[QErrorCodes]);
    }

    bool RecipientAdd(string name, RecipientClass recipClass)
    {
        var recipient =
            new MapiRecipDesc
            {
                recipClass = (int)recipClass,
                name = name
            };

        _recipients.Add(recipient);

        return true;
    }

    IntPtr AllocateFiles(out int fileCount)
    {
        fileCount = 0;

        if (_attachments == null)
        {
            return IntPtr.Zero;
        }

        if ((_attachments.Count <= 0) || (_attachments.Count > 20))
        {
            return IntPtr.Zero;
        }

        var fileDescSize = Marshal.SizeOf(typeof(MapiFileDesc));
        var fileDescPaths = Marshal.AllocHGlobal(_attachments.Count * fileDescSize);

        var fileDescriptor = new MapiFileDesc
        {
            position = -1
        };
        var pathAddress = (long)fileDescPaths;

        foreach (var attachment in _attachments)
        {
            fileDescriptor.name = Path.GetFileName(attachment);
            fileDescriptor.path = attachment;

            Marshal.StructureToPtr(fileDescriptor, (IntPtr)pathAddress, false);

            pathAddress += fileDescSize;
        }

        fileCount = _attachments.Count;

        return fileDescPaths;
    }

    void DeAllocateRecipients(ref NativeWindowInfo msg)
    {
        var recipDescSize = Marshal.SizeOf(typeof(MapiRecipDesc));
        var pnt = 0L;

        if (msg.Parent != IntPtr.Zero)
        {
            pnt = (long)msg.Parent;

            for (var i = 0; i < msg.Style; i++)
            {
                Marshal.DestroyStructure((IntPtr)pnt, typeof(MapiRecipDesc));
                pnt += recipDescSize;
            }

            Marshal.FreeHGlobal(msg.Parent);
        }

        if (msg.Owner != IntPtr.Zero)
        {
            recipDescSize = Marshal.SizeOf(typeof(MapiFileDesc));
            pnt = (long)msg.Owner;

            for (var i = 0; i < msg.Count; i++)
            {
                Marshal.DestroyStructure((IntPtr)pnt, typeof(MapiFileDesc));
                pnt += recipDescSize;
            }

            Marshal.FreeHGlobal(msg.Owner);
        }

        _recipients.Clear();
        _attachments.Clear();
        QErrorCodes = 0;
    }

    IntPtr AllocateRecipients(out int recipCount)
    {
        recipCount = 0;

        if (_recipients.Count == 0)
        {
            return IntPtr.Zero;
        }

        var recipDescSize = Marshal.SizeOf(typeof(MapiRecipDesc));
        var recipDescAddressRange = Marshal.AllocHGlobal(_recipients.Count * recipDescSize);

        var ptr = (long)recipDescAddressRange;

        foreach (var data in _recipients)
        {
            Marshal.StructureToPtr(data, (IntPtr)ptr, false);
            ptr += recipDescSize;
        }

        recipCount = _recipients.Count;

        return recipDescAddressRange;

    }
}
