using System;
using System.Xml.Serialization;

namespace ECMCommander.Configuration
{
    public class UserSettings
    {
        private string m_fileName = String.Empty;

        private MailTemplateCollection m_mailTemplates = new MailTemplateCollection();

        [XmlIgnore()]
        public string FileName
        {
            get { return m_fileName; }
        }

        public string LastMailTemplate { get; set; }

        public MailTemplateCollection MailTemplates
        {
            get { return m_mailTemplates; }
            set { m_mailTemplates = value; }
        }

        /// <summary>
        /// Deserializes user settings from the specified stream.
        /// </summary>
        /// <param name="stm">Stream to read the data from.</param>
        /// <returns>Deserialized user settings.</returns>
        public static UserSettings FromStream(System.IO.Stream stm)
        {
            System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(UserSettings));
            return (UserSettings)ser.Deserialize(stm);
        }

        public static UserSettings FromFile(string fileName)
        {
            UserSettings result = null;

            using (System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                result = FromStream(fs);
                result.m_fileName = fileName;
            }
            return result;
        }

        public static UserSettings GetDefault()
        {
            // The per-user settings path under %APPDATA% is expanded here, and it is also kept
            // when the file is missing or fails to parse.
            string fileName = Environment.ExpandEnvironmentVariables(@"%APPDATA%\ExampleVendor\ECMCommander\usersettings.xml");
            UserSettings result = new UserSettings();
            result.m_fileName = fileName;
            if (System.IO.File.Exists(fileName))
            {
                try
                {
                    // A parse failure is swallowed and leaves the empty settings object, which has
                    // no default template; on success FromFile sets the file name. A file that
                    // cannot be read throws, so that no Save overwrites the templates it holds.
                    result = FromFile(fileName);
                }
                catch (InvalidOperationException)
                {

                }
            }
            else
            {
                // put in pre-defined profiles
                MailTemplate templ = new MailTemplate();
                templ.Name = "Standard";
                templ.HtmlText = "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n\t<head>\r\n\t\t<meta HTTP-EQUIV=\"Content-Type\" CONTENT=\"text/html; charset=utf-8\" /><title>\r\n\t\t</title>\r\n\t\t<style type=\"text/css\">\r\n\t\t\t.cs2663CC92{text-align:left;text-indent:0pt;padding:0pt 0pt 0pt 0pt;margin:0pt 0pt 0pt 0pt}\r\n\t\t\t.csAC8A5341{color:#000000;background-color:transparent;font-family:Tahoma; font-size:10pt; font-weight:normal; font-style:normal; }\r\n\t\t</style>\r\n\t</head>\r\n\t<body>\r\n\t\t<span><p class=\"cs2663CC92\"><span class=\"csAC8A5341\">[PART:DocLinksKeys]</span></p></span></body>\r\n</html>";
                result.MailTemplates.Add(templ);
            }
            return result;
        }

        public void Save()
        {
            Save(m_fileName);
        }

        public void Save(string fileName)
        {
            string dir = System.IO.Path.GetDirectoryName(fileName);
            // The folder under %APPDATA% may not exist on first save, so it is created before the
            // file is opened.
            if (!System.IO.Directory.Exists(dir))
            {
                System.IO.Directory.CreateDirectory(dir);
            }
            using (System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                // The new path is remembered before writing, so Save() later writes to the same
                // file even if this write fails.
                m_fileName = fileName;
                Save(fs);
            }

        }

        public void Save(System.IO.Stream stm)
        {
            System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(UserSettings));
            ser.Serialize(stm, this);
        }
    }
}
