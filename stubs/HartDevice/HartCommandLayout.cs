// Stands in for the command table of a HART field device: which commands it implements and the
// byte layout of each request and reply. The device reads them from the project's HART command
// configuration XML (commandSection), the same file the master side loads.
using System;
using System.Collections.Generic;
using System.Xml;

namespace StandIns.Hart
{
    public sealed class HartField
    {
        public string Name { get; set; }

        public int Length { get; set; }

        public string DataType { get; set; }
    }

    public sealed class HartCommandLayout
    {
        public string Name { get; set; }

        public int Number { get; set; }

        /// <summary>
        /// True for a command that changes the device (access "Write" or "ReadWrite").
        /// </summary>
        public bool Writes { get; set; }

        public List<HartField> Request { get; } = new List<HartField>();

        public List<HartField> Reply { get; } = new List<HartField>();

        public int RequestLength
        {
            get
            {
                int length = 0;
                foreach (var part in Request) length += part.Length;
                return length;
            }
        }

        /// <summary>
        /// Reads every command of the commandSection: an element with a number attribute, whose
        /// Request and Reply children hold the parameters (elements with a length attribute) in
        /// wire order.
        /// </summary>
        public static List<HartCommandLayout> Load(string path)
        {
            var layouts = new List<HartCommandLayout>();
            var document = new XmlDocument();
            document.Load(path);
            foreach (XmlNode section in document.GetElementsByTagName("commandSection"))
            {
                foreach (XmlNode node in section.ChildNodes)
                {
                    var command = node as XmlElement;
                    if (command == null || !command.HasAttribute("number"))
                    {
                        continue;
                    }
                    var layout = new HartCommandLayout
                    {
                        Name = command.GetAttribute("name"),
                        Number = Convert.ToInt32(command.GetAttribute("number")),
                        Writes = command.GetAttribute("access").IndexOf("Write", StringComparison.Ordinal) >= 0
                    };
                    foreach (XmlNode child in command.ChildNodes)
                    {
                        var part = child as XmlElement;
                        if (part == null) continue;
                        string kind = part.HasAttribute("name") ? part.GetAttribute("name") : part.LocalName;
                        if (kind == "Request") AddFields(part, layout.Request);
                        else if (kind == "Reply") AddFields(part, layout.Reply);
                    }
                    layouts.Add(layout);
                }
            }
            return layouts;
        }

        private static void AddFields(XmlElement parent, List<HartField> fields)
        {
            foreach (XmlNode node in parent.ChildNodes)
            {
                var element = node as XmlElement;
                if (element == null) continue;
                if (element.HasAttribute("length"))
                {
                    fields.Add(new HartField
                    {
                        Name = element.GetAttribute("name"),
                        Length = Convert.ToInt32(element.GetAttribute("length")),
                        DataType = element.GetAttribute("dataType")
                    });
                }
                else
                {
                    AddFields(element, fields);
                }
            }
        }
    }
}
