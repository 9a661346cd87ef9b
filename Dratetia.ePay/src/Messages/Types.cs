/*
 * Defines three screen descriptions that callers build with chained With methods and then
 * serialise to JSON by hand for the terminal. Each ToJson writes only the properties that are set,
 * follows every entry with a comma, and strips the last comma before a closing bracket or brace.
 * Common settings such as timeout, key beep, backlights and commands come from the
 * ScreenDefinition base. Builder methods create their lists on first use and return the same
 * instance, so calls can be chained. DumpToString writes a readable summary and then lets the base
 * add its own part.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Dratetia.ePay.Messages
{

    /// <summary>
    /// Describes an input screen identified by Name and Type, with an optional title, default value
    /// and language; the Title object exists only when a title string was given.
    /// </summary>
    public class InputScreenDefinition : ScreenDefinition
    {
        public Title Title { get; set; }
        public string Name { get; set; }
        public InputScreenType Type { get; set; }
        public string DefaultValue { get; set; }
        public string Language { get; set; }

        public override string ToString()
        {
            return $"{Name} ({Type})";
        }

        /// <summary>
        /// Each shorter constructor passes null for every argument not given, so all of them end in
        /// the five-argument constructor.
        /// </summary>
        public InputScreenDefinition(string name, InputScreenType type) : this(name, type, null, null, null)
        {
        }

        public InputScreenDefinition(string name, InputScreenType type, string lng) : this(name, type, lng, null, null)
        {
        }

        public InputScreenDefinition(string name, InputScreenType type, string lng, string title) : this(name, type, lng, title, null)
        {
        }

        public InputScreenDefinition(string name, InputScreenType type, string lng, string title, int? timeout)
        {
            Name = name;
            Type = type;
            Language = lng;
            // A null title leaves Title null, so ToJson omits the title key; any other string
            // becomes a centred, small-font Title.
            if (title != null)
            {
                Title = new Title();
                Title.Text = title;
                Title.Layout = TextLayout.HorizontalCenter;
                Title.Font = TextFont.Small;
            }
            // Timeout is kept on the base class and serialised only when it is not null.
            Timeout = timeout;
        }

        /// <summary>
        /// A null array leaves the screen unchanged. Otherwise each button is appended in order as
        /// a command without text, after any commands added earlier.
        /// </summary>
        public InputScreenDefinition WithButtons(ButtonType[] array)
        {
            if (array == null)
            {
                return this;
            }
            if (null == Commands)
            {
                Commands = new List<Command>();
            }
            foreach (ButtonType btn in array)
            {
                Commands.Add(new Command
                {
                    Button = btn
                });
            }
            return this;
        }

        /// <summary>
        /// Adds one command; a null text means the Command is created without button text.
        /// </summary>
        public InputScreenDefinition WithButton(ButtonType btn, string text = null)
        {
            if (null == Commands)
            {
                Commands = new List<Command>();
            }
            Commands.Add(new Command()
            {
                Button = btn,
                ButtonText = text
            });
            return this;
        }

        /// <summary>
        /// Keys follow a fixed order: title, type, name, default_value, language, timeout, keybeep,
        /// backlight_lcd, backlight_key, commands. For example, name pin with a Type whose numeric
        /// value is 2 and nothing else set gives {"type":2,"name":"pin"}.
        /// </summary>
        public override string ToJson()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("{");
            if (Title != null)
            {
                builder.AppendFormat("\"title\":{0},", Title.ToJson());
            }
            // Type is written as its numeric enum value, not its name.
            builder.AppendFormat("\"type\":{0},", (int)Type);
            builder.AppendFormat("\"name\":\"{0}\",", Name);
            if (DefaultValue != null)
            {
                builder.AppendFormat("\"default_value\":\"{0}\",", DefaultValue);
            }
            if (Language != null)
            {
                builder.AppendFormat("\"language\":\"{0}\",", Language);
            }
            if (Timeout != null)
            {
                builder.AppendFormat("\"timeout\":{0},", Timeout.Value);
            }
            if (KeyBeep != null)
            {
                // KeyBeep is written as a bare JSON true or false.
                builder.AppendFormat("\"keybeep\":{0},", KeyBeep.Value ? "true" : "false");
            }
            if (BacklightLcd != null)
            {
                builder.AppendFormat("\"backlight_lcd\":{0},", BacklightLcd.Value);
            }
            if (BacklightKeyboard != null)
            {
                builder.AppendFormat("\"backlight_key\":{0},", BacklightKeyboard.Value);
            }
            if (Commands != null)
            {
                builder.Append("\"commands\":[");
                foreach (Command cmd in Commands)
                {
                    builder.AppendFormat("{0},", cmd.ToJson());
                }
                // With an empty Commands list the array stays as [], because the last character is
                // then the opening bracket, not a comma.
                if (builder[builder.Length - 1] == ',')
                {
                    builder.Remove(builder.Length - 1, 1);
                }
                builder.Append("],");
            }
            // Removes the comma left by the last entry. Type and name are written unconditionally,
            // so a comma is always there to remove.
            if (builder[builder.Length - 1] == ',')
            {
                builder.Remove(builder.Length - 1, 1);
            }
            builder.Append("}");
            return builder.ToString();
        }

        protected override void DumpToString(StringBuilder sb)
        {
            sb.AppendLine(string.Format("InputScreen:"));
            // A null or empty Language prints as no_lng, although ToJson still writes an empty
            // language string whenever Language is not null.
            sb.AppendLine(string.Format("Name      : {0} ({1})", Name, string.IsNullOrEmpty(Language) ? "no_lng" : Language));
            sb.AppendLine(string.Format("Type      : {0}", Type));
            if (!string.IsNullOrEmpty(DefaultValue))
            {
                sb.AppendLine(string.Format("DefaultVal: {0}", DefaultValue));
            }
            if (Title != null && !string.IsNullOrEmpty(Title.Text))
            {
                sb.AppendLine(string.Format("Title     : '{0}'", Title.Text));
            }
            base.DumpToString(sb);
        }
    }

    /// <summary>
    /// Describes a selectable list of items with an optional preselected index, font and buttons.
    /// </summary>
    public class MenuScreenDefinition : ScreenDefinition
    {
        public Title Title { get; set; }
        public int? SelectedIndex { get; set; }
        public TextFont? Font { get; set; }
        public List<MenuItem> Items { get; set; }

        public MenuScreenDefinition() : this(null, null)
        { }

        public MenuScreenDefinition(string title) : this(title, null)
        { }

        /// <summary>
        /// Title is always created, even for a null title, so ToJson writes a title key unless
        /// Title is later set to null. The shorter constructors pass null for the title and timeout
        /// they lack.
        /// </summary>
        public MenuScreenDefinition(string title, int? timeout)
        {
            Title = new Title();
            Title.Text = title;
            Title.Font = TextFont.Small;
            Title.Layout = TextLayout.HorizontalCenter;
            Timeout = timeout;
        }

        /// <summary>
        /// Appends an item; a null color or selectable is stored as null and left to MenuItem's own
        /// serialisation.
        /// </summary>
        public MenuScreenDefinition WithItem(string text, string color = null, bool? selectable = null)
        {
            if (null == Items)
            {
                Items = new List<MenuItem>();
            }
            Items.Add(new MenuItem()
            {
                Text = text,
                SelectedColor = color,
                Selectable = selectable
            });
            return this;
        }

        /// <summary>
        /// Appends an item with Selectable false and no selected color.
        /// </summary>
        public MenuScreenDefinition WithInactiveItem(string text)
        {
            if (null == Items)
            {
                Items = new List<MenuItem>();
            }
            Items.Add(new MenuItem()
            {
                Text = text,
                Selectable = false,
            });
            return this;
        }

        /// <summary>
        /// Internal, so only code in this assembly can add buttons to a menu; a null array changes
        /// nothing.
        /// </summary>
        internal MenuScreenDefinition WithButtons(ButtonType[] array)
        {
            if (array == null)
            {
                return this;
            }
            if (null == Commands)
            {
                Commands = new List<Command>();
            }
            foreach (ButtonType btn in array)
            {
                Commands.Add(new Command
                {
                    Button = btn
                });
            }
            return this;
        }

        internal MenuScreenDefinition WithButton(ButtonType btn, string text = null)
        {
            if (null == Commands)
            {
                Commands = new List<Command>();
            }
            Commands.Add(new Command()
            {
                Button = btn,
                ButtonText = text
            });
            return this;
        }

        /// <summary>
        /// Key order is title, timeout, keybeep, backlights, items, selected_index, font, commands.
        /// Items and commands each become a JSON array of their elements' own JSON.
        /// </summary>
        public override string ToJson()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("{");
            if (Title != null)
            {
                builder.AppendFormat("\"title\":{0},", Title.ToJson());
            }
            if (Timeout != null)
            {
                builder.AppendFormat("\"timeout\":{0},", Timeout.Value);
            }
            if (KeyBeep != null)
            {
                builder.AppendFormat("\"keybeep\":{0},", KeyBeep.Value ? "true" : "false");
            }
            if (BacklightLcd != null)
            {
                builder.AppendFormat("\"backlight_lcd\":{0},", BacklightLcd.Value);
            }
            if (BacklightKeyboard != null)
            {
                builder.AppendFormat("\"backlight_key\":{0},", BacklightKeyboard.Value);
            }
            if (Items != null)
            {
                builder.Append("\"items\":[");
                foreach (MenuItem item in Items)
                {
                    builder.AppendFormat("{0},", item.ToJson());
                }
                // An empty Items list leaves [], since the last character is then the bracket.
                if (builder[builder.Length - 1] == ',')
                {
                    builder.Remove(builder.Length - 1, 1);
                }
                builder.Append("],");
            }
            if (SelectedIndex != null)
            {
                builder.AppendFormat("\"selected_index\":{0},", this.SelectedIndex.Value);
            }
            if (Font != null)
            {
                // Font is written as its numeric enum value.
                builder.AppendFormat("\"font\":{0},", (int)this.Font.Value);
            }
            if (Commands != null)
            {
                builder.Append("\"commands\":[");
                foreach (Command cmd in Commands)
                {
                    builder.AppendFormat("{0},", cmd.ToJson());
                }
                if (builder[builder.Length - 1] == ',')
                {
                    builder.Remove(builder.Length - 1, 1);
                }
                builder.Append("],");
            }
            // Only a Title set to null with nothing else set leaves {}, because the last character
            // is then the opening brace.
            if (builder[builder.Length - 1] == ',')
            {
                builder.Remove(builder.Length - 1, 1);
            }
            builder.Append("}");
            return builder.ToString();
        }

        protected override void DumpToString(StringBuilder sb)
        {
            sb.AppendLine(string.Format("MenuScreen:"));
            if (Title != null && !string.IsNullOrEmpty(Title.Text))
            {
                sb.AppendLine(string.Format("Title     : '{0}'", Title.Text));
            }
            if (Items != null)
            {
                // Prints the text of every item, inactive ones included.
                Items.ForEach(x =>
                {
                    sb.AppendLine(string.Format("Item      : '{0}'", x.Text));
                });
            }
            base.DumpToString(sb);
        }
    }


    /// <summary>
    /// Refers to a screen by Name and fills its fields by id through FieldValues; unlike the other
    /// two screens, its Title is a plain string.
    /// </summary>
    public class DesignedScreenDefinition : ScreenDefinition
    {
        public string Title { get; set; }
        public string TitlePageNumber { get; set; }
        public string Name { get; set; }
        public string Language { get; set; }
        public List<FieldValue> FieldValues { get; set; }

        /// <summary>
        /// Language and title default to null and are then left out of the JSON.
        /// </summary>
        public DesignedScreenDefinition(string name, string lng = null, string title = null)
        {
            Title = title;
            Language = lng;
            Name = name;
        }

        /// <summary>
        /// Appends a field value; the same fieldId can be added more than once, and every entry is
        /// kept in order.
        /// </summary>
        public DesignedScreenDefinition WithValue(int fieldId, String value)
        {
            if (FieldValues == null)
            {
                FieldValues = new List<FieldValue>();
            }
            FieldValues.Add(new FieldValue { FieldId = fieldId, Value = value });
            return this;
        }

        public DesignedScreenDefinition WithButtons(ButtonType[] array)
        {
            if (array == null)
            {
                return this;
            }
            if (null == Commands)
            {
                Commands = new List<Command>();
            }
            foreach (ButtonType btn in array)
            {
                Commands.Add(new Command
                {
                    Button = btn
                });
            }
            return this;
        }

        public DesignedScreenDefinition WithButton(ButtonType btn, string text = null)
        {
            if (null == Commands)
            {
                Commands = new List<Command>();
            }
            Commands.Add(new Command()
            {
                Button = btn,
                ButtonText = text
            });
            return this;
        }

        /// <summary>
        /// Like WithButton, but marks the command AttachOnly and sets no button text.
        /// </summary>
        public DesignedScreenDefinition WithExistingButton(ButtonType btn)
        {
            if (null == Commands)
            {
                Commands = new List<Command>();
            }
            Commands.Add(new Command()
            {
                Button = btn,
                AttachOnly = true
            });
            return this;
        }

        /// <summary>
        /// Sets TitlePageNumber, which is serialised as title_pageNum; null removes it from the
        /// JSON.
        /// </summary>
        public DesignedScreenDefinition OverwritePageNumber(string pageNumber)
        {
            TitlePageNumber = pageNumber;
            return this;
        }

        /// <summary>
        /// Title and page number are written as quoted strings, Name goes out under the type key,
        /// and FieldValues under updatables. For example, new
        /// DesignedScreenDefinition("pay").WithValue(1, "5") gives
        /// {"type":"pay","updatables":[...]}, with the field's own JSON inside the brackets.
        /// </summary>
        public override string ToJson()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("{");

            if (Title != null)
            {
                builder.AppendFormat("\"title\":\"{0}\",", this.Title);
            }
            if (this.TitlePageNumber != null)
            {
                builder.AppendFormat("\"title_pageNum\":\"{0}\",", this.TitlePageNumber);
            }
            if (Name != null)
            {
                builder.AppendFormat("\"type\":\"{0}\",", Name);
            }
            if (Language != null)
            {
                builder.AppendFormat("\"language\":\"{0}\",", Language);
            }
            if (Timeout != null)
            {
                builder.AppendFormat("\"timeout\":{0},", Timeout.Value);
            }
            if (KeyBeep != null)
            {
                builder.AppendFormat("\"keybeep\":{0},", KeyBeep.Value ? "true" : "false");
            }
            if (BacklightLcd != null)
            {
                builder.AppendFormat("\"backlight_lcd\":{0},", BacklightLcd.Value);
            }
            if (BacklightKeyboard != null)
            {
                builder.AppendFormat("\"backlight_key\":{0},", BacklightKeyboard.Value);
            }
            if (Commands != null)
            {
                builder.Append("\"commands\":[");
                foreach (Command cmd in Commands)
                {
                    builder.AppendFormat("{0},", cmd.ToJson());
                }
                if (builder[builder.Length - 1] == ',')
                {
                    builder.Remove(builder.Length - 1, 1);
                }
                builder.Append("],");
            }
            if (FieldValues != null)
            {
                builder.Append("\"updatables\":[");
                foreach (FieldValue pair in FieldValues)
                {
                    builder.AppendFormat("{0},", pair.ToJson());
                }
                if (builder[builder.Length - 1] == ',')
                {
                    builder.Remove(builder.Length - 1, 1);
                }
                builder.Append("],");
            }
            // With no property set the builder holds only the brace, so nothing is removed and the
            // result is {}.
            if (builder[builder.Length - 1] == ',')
            {
                builder.Remove(builder.Length - 1, 1);
            }
            builder.Append("}");
            return builder.ToString();
        }

        protected override void DumpToString(StringBuilder sb)
        {
            sb.AppendLine(string.Format("DesignedScreen:"));
            // Same no_lng rule as the input screen: a null or empty Language is printed that way.
            sb.AppendLine(string.Format("Name      : {0} ({1})", Name, string.IsNullOrEmpty(Language) ? "no_lng" : Language));
            if (!string.IsNullOrEmpty(Title))
            {
                sb.AppendLine(string.Format("Title     : '{0}'", Title));
            }
            if (FieldValues != null)
            {
                FieldValues.ForEach(x =>
                {
                    // One line per field, in insertion order, duplicates included.
                    sb.AppendLine(string.Format("Field({0}): '{1}'", x.FieldId, x.Value));
                });
            }
            base.DumpToString(sb);
        }
    }
}
