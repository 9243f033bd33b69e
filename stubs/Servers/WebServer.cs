// Stands in for the web server at http://203.0.113.10/Lorvovan/ that the app calls with WWW: version.php
// (the app version it holds), verification.php (mails a sign-up code), signup.php (creates the account
// when the code matches) and reset.php (CHECK_EMAIL mails a reset code, CHECK_CODE checks it,
// CHECK_NEW_PASSWORD sets the password). Plain HTTP/1.1 on 127.0.0.1; forms are url-encoded POSTs,
// answers JSON. Accounts and codes live in memory. The mail is the user's side: a code "sent" is kept
// in a mailbox the host reads (CodeMailedTo). Accounts are this server's own, apart from GameServer's.
// Files the host puts in (AddFile: firmware version JSON, images) are served as they are at their path, until RemoveFile.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace Stubs.Servers
{
    public class WebServer : IDisposable
    {
        // The screens ask for at least 5 characters (ViewRegister.ButtonCreate, ViewResetPassword.ButtonSend).
        const int MinPasswordLength = 5;

        class Account
        {
            public string Password;
            public string Country;
        }

        readonly object m_Lock = new object();
        readonly Dictionary<string, Account> m_Accounts = new Dictionary<string, Account>();
        readonly Dictionary<string, string> m_SignUpCodes = new Dictionary<string, string>();
        readonly Dictionary<string, string> m_ResetCodes = new Dictionary<string, string>();
        readonly Dictionary<string, string> m_Mailbox = new Dictionary<string, string>();
        readonly TcpLinks m_Links = new TcpLinks();
        readonly Dictionary<string, byte[]> m_Files = new Dictionary<string, byte[]>();

        // version.php: "version" and the version codes of the Android and iOS builds.
        public string Version = "1.0.1";
        public int AndroidVersion = 1;
        public int IosVersion = 1;

        public int Port { get; private set; }

        // Listens on 127.0.0.1; 0 = any free port.
        public WebServer(int port = 0)
        {
            Port = m_Links.Listen(port, Serve);
        }

        // Serves content at path (e.g. "/Lorvovan/firmwareFPV.php") from now on.
        public void AddFile(string path, byte[] content)
        {
            lock (m_Lock)
                m_Files[path] = content;
        }

        // No longer serves path (answered 404 Not Found).
        public void RemoveFile(string path)
        {
            lock (m_Lock)
                m_Files.Remove(path);
        }

        public void AddAccount(string email, string password, string country)
        {
            lock (m_Lock)
                m_Accounts[email] = new Account { Password = password, Country = country };
        }

        // Null when there is no such account.
        public string PasswordOf(string email)
        {
            lock (m_Lock)
            {
                Account account;
                return m_Accounts.TryGetValue(email, out account) ? account.Password : null;
            }
        }

        // The last code mailed to this address, or null.
        public string CodeMailedTo(string email)
        {
            lock (m_Lock)
            {
                string code;
                return m_Mailbox.TryGetValue(email, out code) ? code : null;
            }
        }

        public void Dispose()
        {
            m_Links.Close();
        }

        // One request per link: request line, headers, body of Content-Length; the answer closes the link.
        void Serve(Socket link)
        {
            try
            {
                using (NetworkStream stream = new NetworkStream(link, false))
                {
                    string requestLine = ReadLine(stream);
                    if (requestLine == null)
                        return;
                    int length = 0;
                    string line;
                    while (!string.IsNullOrEmpty(line = ReadLine(stream)))
                    {
                        int colon = line.IndexOf(':');
                        if (colon > 0 && line.Substring(0, colon).Trim().Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                            length = int.Parse(line.Substring(colon + 1).Trim());
                    }
                    byte[] body = new byte[length];
                    int read = 0;
                    while (read < length)
                    {
                        int n = stream.Read(body, read, length - read);
                        if (n <= 0)
                            return;
                        read += n;
                    }

                    string[] parts = requestLine.Split(' ');
                    string path = parts.Length > 1 ? parts[1] : "/";
                    int query = path.IndexOf('?');
                    if (query >= 0)
                        path = path.Substring(0, query);
                    byte[] file;
                    lock (m_Lock)
                        m_Files.TryGetValue(path, out file);
                    string answer = file != null ? null : Answer(path, ParseForm(Encoding.UTF8.GetString(body)));

                    byte[] content = file ?? Encoding.UTF8.GetBytes(answer ?? "Not Found");
                    string head = (file != null || answer != null ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") + "\r\n"
                        + "Content-Type: " + (file != null ? "application/octet-stream" : (answer != null ? "application/json" : "text/plain") + "; charset=utf-8") + "\r\n"
                        + "Content-Length: " + content.Length + "\r\n"
                        + "Connection: close\r\n\r\n";
                    byte[] headBytes = Encoding.ASCII.GetBytes(head);
                    stream.Write(headBytes, 0, headBytes.Length);
                    stream.Write(content, 0, content.Length);
                }
            }
            catch (Exception)
            {
            }
        }

        static string ReadLine(Stream stream)
        {
            StringBuilder sb = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0)
            {
                if (b == '\n')
                    return sb.ToString().TrimEnd('\r');
                sb.Append((char)b);
            }
            return sb.Length > 0 ? sb.ToString() : null;
        }

        static Dictionary<string, string> ParseForm(string body)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (string pair in body.Split('&'))
            {
                if (pair.Length == 0)
                    continue;
                int eq = pair.IndexOf('=');
                string key = eq >= 0 ? pair.Substring(0, eq) : pair;
                string value = eq >= 0 ? pair.Substring(eq + 1) : "";
                form[Uri.UnescapeDataString(key.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
            }
            return form;
        }

        // The JSON answer for a path, or null for a path this server does not have.
        string Answer(string path, Dictionary<string, string> form)
        {
            switch (path)
            {
                case "/Lorvovan/version.php":
                    return "{\"version\":" + Quote(Version) + ",\"android\":" + AndroidVersion + ",\"ios\":" + IosVersion + "}";
                case "/Lorvovan/verification.php":
                    return Verification(Field(form, "email"));
                case "/Lorvovan/signup.php":
                    return SignUp(Field(form, "email"), Field(form, "password"), Field(form, "code"), Field(form, "country"));
                case "/Lorvovan/reset.php":
                    return Reset(Field(form, "type"), Field(form, "email"), Field(form, "code"), Field(form, "password"));
            }
            return null;
        }

        // 1 = code mailed, 2 = the address already has an account, 0 = no address to mail.
        string Verification(string email)
        {
            if (email.IndexOf('@') <= 0)
                return Result(0);
            lock (m_Lock)
            {
                if (m_Accounts.ContainsKey(email))
                    return Result(2);
                m_SignUpCodes[email] = Mail(email);
            }
            return Result(1);
        }

        // 1 = account created; 0 = no code for the address, a wrong code, a short password or a taken address.
        string SignUp(string email, string password, string code, string country)
        {
            lock (m_Lock)
            {
                string sent;
                if (!m_SignUpCodes.TryGetValue(email, out sent) || sent != code
                    || password.Length < MinPasswordLength || m_Accounts.ContainsKey(email))
                    return Result(0);
                m_SignUpCodes.Remove(email);
                m_Accounts[email] = new Account { Password = password, Country = country };
            }
            return Result(1);
        }

        string Reset(string type, string email, string code, string password)
        {
            lock (m_Lock)
            {
                string sent;
                switch (type)
                {
                    case "CHECK_EMAIL":
                        if (!m_Accounts.ContainsKey(email))
                            return Result(0);
                        m_ResetCodes[email] = Mail(email);
                        return "{\"result\":1,\"email\":" + Quote(email) + "}";
                    case "CHECK_CODE":
                        if (!m_ResetCodes.TryGetValue(email, out sent) || sent != code)
                            return Result(0);
                        return "{\"result\":1,\"code\":" + Quote(code) + "}";
                    case "CHECK_NEW_PASSWORD":
                        if (!m_ResetCodes.TryGetValue(email, out sent) || sent != code
                            || password.Length < MinPasswordLength || !m_Accounts.ContainsKey(email))
                            return Result(0);
                        m_ResetCodes.Remove(email);
                        m_Accounts[email].Password = password;
                        return Result(1);
                }
            }
            return Result(0);
        }

        // A new 6-digit code, "sent" to the address (under m_Lock).
        string Mail(string email)
        {
            string code = RandomNumberGenerator.GetInt32(100000, 1000000).ToString();
            m_Mailbox[email] = code;
            return code;
        }

        static string Field(Dictionary<string, string> form, string name)
        {
            string value;
            return form.TryGetValue(name, out value) ? value : "";
        }

        static string Result(int result)
        {
            return "{\"result\":" + result + "}";
        }

        static string Quote(string s)
        {
            StringBuilder sb = new StringBuilder("\"");
            foreach (char c in s ?? "")
            {
                if (c == '"' || c == '\\')
                    sb.Append('\\').Append(c);
                else if (c < ' ')
                    sb.Append("\\u").Append(((int)c).ToString("x4"));
                else
                    sb.Append(c);
            }
            return sb.Append('"').ToString();
        }
    }
}
