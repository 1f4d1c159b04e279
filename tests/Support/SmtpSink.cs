// A tiny SMTP server on 127.0.0.1 at a free port: takes every mail sent to it and keeps its envelope and text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Tests.Support
{
    /// <summary>
    /// Tests send mail to Port and read Mails. Dispose stops the listener, which ends the accept
    /// loop.
    /// </summary>
    public class SmtpSink : IDisposable
    {
        public class Mail
        {
            public string From;
            public List<string> To = new List<string>();
            public string Data;
        }

        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// Filled on the server thread under a lock on the list itself.
        /// </summary>
        public readonly List<Mail> Mails = new List<Mail>();

        public SmtpSink()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        private void Serve()
        {
            try
            {
                // Serves one connection at a time. The exception that AcceptTcpClient throws once
                // the listener is stopped leaves the loop.
                while (true)
                    using (TcpClient client = listener.AcceptTcpClient())
                        Talk(client.GetStream());
            }
            catch (Exception)
            {
                // stopped
            }
        }

        private void Talk(Stream stream)
        {
            StreamReader r = new StreamReader(stream, Encoding.ASCII);
            StreamWriter w = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
            w.WriteLine("220 127.0.0.1 sink");
            Mail mail = new Mail();
            string line;
            while ((line = r.ReadLine()) != null)
            {
                string command = line.ToUpperInvariant();
                // MAIL FROM starts a new Mail, so the recipients that follow belong to that
                // sender. A mail is stored only when its DATA ends.
                if (command.StartsWith("MAIL FROM:"))
                    mail = new Mail { From = Address(line) };
                else if (command.StartsWith("RCPT TO:"))
                    mail.To.Add(Address(line));
                else if (command == "DATA")
                {
                    w.WriteLine("354 end with .");
                    StringBuilder data = new StringBuilder();
                    // Reads up to a line holding only a dot and strips the one leading dot that
                    // SMTP adds to lines starting with a dot. The lines are joined with CRLF.
                    while ((line = r.ReadLine()) != null && line != ".")
                        data.Append(line.StartsWith(".") ? line.Substring(1) : line).Append("\r\n");
                    mail.Data = data.ToString();
                    lock (Mails) Mails.Add(mail);
                }
                else if (command == "QUIT")
                {
                    w.WriteLine("221 bye");
                    return;
                }
                // Every command except QUIT gets 250 OK, including the end of DATA and commands
                // the sink does not know.
                w.WriteLine("250 OK");
            }
        }

        private static string Address(string line)
        {
            // Takes the text between the first '<' and the first '>'. For MAIL FROM:<abc>, start
            // is 11 and the result is abc.
            int start = line.IndexOf('<') + 1;
            return line.Substring(start, line.IndexOf('>') - start);
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
