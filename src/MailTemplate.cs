/*
 * Holds named mail templates in a bindable list. Templates sort and display by their name, and the
 * collection finds one by name regardless of letter case.
 */
using System;
using System.ComponentModel;

namespace ECMCommander.Configuration
{
    public class MailTemplate : IComparable<MailTemplate>
    {
        public string AdditionalRecipients { get; set; }
        public string Name { get; set; }
        public string HtmlText { get; set; }
        public string Subject { get; set; }
        public string[] Recipients { get; set; }

        public int CompareTo(MailTemplate other)
        {
            // Uses the culture-aware comparison, where a null Name sorts before any non-null name.
            return string.Compare(Name, other.Name);
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class MailTemplateCollection : BindingList<MailTemplate>
    {
        public MailTemplate GetByName(string templateName)
        {
            MailTemplate result = null;
            foreach (MailTemplate item in Items)
            {
                // The third argument makes the match case-insensitive, so "standard" finds
                // "Standard". The first match ends the loop, and null comes back when nothing
                // matches.
                if (string.Compare(item.Name, templateName, true) == 0)
                {
                    result = item;
                    break;
                }
            }
            return result;
        }

        public MailTemplate[] ToArray()
        {
            // Sized to Count so that CopyTo fills the array exactly.
            MailTemplate[] result = new MailTemplate[this.Count];
            CopyTo(result, 0);
            return result;
        }
    }
}
