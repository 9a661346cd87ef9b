/*
 * Builds JSON text that describes a custom screen, and holds the generic and screen-display
 * response types. Each element type (Title, TextField, Command, FieldValue, MenuItem) writes its
 * own JSON object. It appends each optional "key":value pair with a trailing comma, then trims the
 * last comma before the closing brace. CustomScreenDefinition puts these together: its fluent With
 * methods create the Texts and Commands lists on first use, and its ToJson nests each element's
 * JSON inside arrays. Dump builds readable log text through the virtual DumpToString chain, where
 * the subclass writes its own lines and then calls the base.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Dratetia.ePay.Messages
{
#region ePayGenericResponse

  public class ePayGenericResponse : ePayResponseBase
  {
    public ePayGenericResponse()
    : base(true, false)
    {
    }

    protected override void DecodeInternal(String[] msgParts)
    {
      //no other data available in this response
    }
  }

  #endregion //ePayGenericResponse

#region ShowScreenResponse

  public class ShowScreenResponse
  {
    public ScreenDisplayResult Result { get; set; }

    public ButtonType ButtonPressed { get; set; }

    public string AdditionalInfo { get; set; }

    public string EnteredValue { get; set; }  // ScreenDisplayResult.Success && (AllowUserInput == TextInputType.Text || AllowUserInput == TextInputType.Digit)

    public int SelectedItemIndex { get; set; } // ScreenDisplayResult.Success && AllowUserInput == TextInputType.Selection
  }

  #endregion //ShowScreenResponse

#region ScreenDefinition
  public class Title
  {
    public String Text { get; set; }

    public TextFont? Font { get; set; }

    public TextLayout? Layout { get; set; }

    /// <summary>
    /// Writes only the members that are set, in the order txt, font, layout. For example, Text "Hi"
    /// with only Layout set gives {"txt":"Hi","layout":N}, where N is the enum's integer value.
    /// </summary>
    internal String ToJson()
    {
      StringBuilder sb = new StringBuilder();

      sb.Append("{");
      if (this.Text != null)
      {
        sb.AppendFormat("\"txt\":\"{0}\",", TextField.EscapeJson(this.Text));
      }
      if (Font != null)
      {
        sb.AppendFormat("\"font\":{0},", (Int32) this.Font.Value);
      }
      if (Layout != null)
      {
        sb.AppendFormat("\"layout\":{0},", (Int32) this.Layout.Value);
      }

      // Drops the comma after the last member written. When nothing was written, the last
      // character is '{', nothing is removed, and the result is "{}".
      if (sb[sb.Length - 1] == ',')
      {
        sb.Remove(sb.Length - 1, 1);
      }

      sb.Append("}");

      return sb.ToString();
    }
  }

  public class TextField
  {
    public String Text { get; set; }

    public TextFont? Font { get; set; }

    public TextLayout? Layout { get; set; }

    public bool? Inverse { get; set; }

    internal static String EscapeJson(String value)
    {
      StringBuilder sb = new StringBuilder();
      foreach (char c in value)
      {
        if (c == '"' || c == '\\')
          sb.Append('\\').Append(c);
        else if (c < ' ')
          sb.AppendFormat("\\u{0:x4}", (int) c);
        else
          sb.Append(c);
      }
      return sb.ToString();
    }

    public String ToJson()
    {
      StringBuilder sb = new StringBuilder();

      sb.Append("{");
      if (this.Text != null)
      {
        sb.AppendFormat("\"txt\":\"{0}\",", EscapeJson(this.Text));
      }
      if (Font != null)
      {
        sb.AppendFormat("\"font\":{0},", (Int32) this.Font.Value);
      }
      if (Layout != null)
      {
        sb.AppendFormat("\"layout\":{0},", (Int32) this.Layout.Value);
      }
      if (Inverse != null)
      {
        // Inverse is written as an unquoted JSON true or false, not as a string.
        sb.AppendFormat("\"inverse\":{0},", this.Inverse.Value ? "true" : "false");
      }

      if (sb[sb.Length - 1] == ',')
      {
        sb.Remove(sb.Length - 1, 1);
      }

      sb.Append("}");

      return sb.ToString();
    }
  }

  public class Command
  {
    public ButtonType Button { get; set; }

    public String ButtonText { get; set; }

    public bool AttachOnly { get; set; }

    public String ToJson()
    {
      StringBuilder sb = new StringBuilder();

      sb.Append("{");
      // The button is always written as its integer value, so the object is never empty and the
      // trim below always removes a comma.
      sb.AppendFormat("\"button\":{0},", (Int32) this.Button);
      if (this.ButtonText != null)
      {
        sb.AppendFormat("\"txt\":\"{0}\",", TextField.EscapeJson(this.ButtonText));
      }

      if (this.AttachOnly)
      {
        // noAdd is written only when AttachOnly is true; false is left out rather than written.
        sb.Append("\"noAdd\":true,");
      }

      if (sb[sb.Length - 1] == ',')
      {
        sb.Remove(sb.Length - 1, 1);
      }

      sb.Append("}");

      return sb.ToString();
    }

    /// <summary>
    /// Buttons whose numeric value is 11 or more also show their text, for example "X ('OK')".
    /// Lower values show only the enum name.
    /// </summary>
    internal String Dump()
    {
      if ((Int32) Button >= 11)
      {
        return string.Format("{0} ('{1}')", Button, ButtonText);
      }

      return Button.ToString();
    }
  }

  public class FieldValue
  {
    public int FieldId { get; set; }

    public String Value { get; set; }

    public String ToJson()
    {
      StringBuilder sb = new StringBuilder();

      sb.Append("{");
      sb.AppendFormat("\"id\":{0},", this.FieldId);
      // A null Value is written as an empty string, so txt is always present.
      sb.AppendFormat("\"txt\":\"{0}\",", TextField.EscapeJson(this.Value ?? ""));

      if (sb[sb.Length - 1] == ',')
      {
        sb.Remove(sb.Length - 1, 1);
      }

      sb.Append("}");

      return sb.ToString();
    }
  }

  public class MenuItem
  {
    public String Text { get; set; }

    public bool? Selectable { get; set; }

    public String SelectedColor { get; set; }

    public object Tag { get; set; }

    public String ToJson()
    {
      StringBuilder sb = new StringBuilder();

      sb.Append("{");
      sb.AppendFormat("\"txt\":\"{0}\",", TextField.EscapeJson(this.Text ?? ""));
      if (this.Selectable.HasValue)
      {
        sb.AppendFormat("\"selectable\":{0},", this.Selectable.Value ? "true" : "false");
      }
      if (!string.IsNullOrEmpty(this.SelectedColor))
      {
        // A '#' is added when the colour lacks one, so "FF0000" is written as "#FF0000" and
        // "#FF0000" stays as it is.
        sb.AppendFormat("\"selected_color\":\"{0}\",", this.SelectedColor.StartsWith("#") ? this.SelectedColor : "#" + this.SelectedColor);
      }

      if (sb[sb.Length - 1] == ',')
      {
        sb.Remove(sb.Length - 1, 1);
      }

      sb.Append("}");

      return sb.ToString();
    }
  }

  public abstract class ScreenDefinition
  {
    /// <summary>
    /// These defaults are non-null, so CustomScreenDefinition.ToJson writes keybeep and both
    /// backlight values unless the caller sets them to null. 255 is the byte maximum.
    /// </summary>
    public ScreenDefinition()
    {
      this.KeyBeep = true;
      this.BacklightKeyboard = 255;
      this.BacklightLcd = 255;
    }
    public bool? KeyBeep { get; set; }

    public byte? BacklightLcd { get; set; }

    public byte? BacklightKeyboard { get; set; }

    public int? Timeout { get; set; }  // miliseconds

    public List<Command> Commands { get; set; }

    public abstract String ToJson();

    /// <summary>
    /// Any exception thrown while dumping is swallowed and an empty string is returned, so logging
    /// a screen cannot throw.
    /// </summary>
    public String Dump()
    {
      try
      {
        var sb = new StringBuilder();

        this.DumpToString(sb);

        return sb.ToString();
      }
      catch
      {
        return string.Empty;
      }
    }


    /// <summary>
    /// Prints "NULL" for an unset Timeout and joins the commands with ", " using Command.Dump.
    /// Overrides call this after writing their own lines.
    /// </summary>
    protected virtual void DumpToString(StringBuilder sb)
    {
      sb.AppendLine(string.Format("Timeout   : {0}", Timeout.HasValue ? Timeout.ToString() : "NULL"));

      if (this.Commands != null)
      {
        sb.AppendLine(string.Format("Commands  : {0}", string.Join(", ", this.Commands.Select(x => x.Dump()))));
      }
    }
  }

  public class CustomScreenDefinition : ScreenDefinition
  {
    public CustomScreenDefinition() 
      : this(null, null)
    {
    }

    public CustomScreenDefinition(string title) 
      : this(title, null)
    {
    }

    /// <summary>
    /// A Title object is always created, even for a null title, so ToJson always writes a title
    /// member. With null text that member is {"font":...,"layout":...}.
    /// </summary>
    public CustomScreenDefinition(string title, int? timeout)
    {
      this.Title = new Title();
      this.Title.Text = title;
      this.Title.Layout = TextLayout.HorizontalCenter;
      this.Title.Font = TextFont.Small;
      this.Timeout = timeout;
    }

    public Title Title { get; set; }

    public List<TextField> Texts { get; set; }

    /// <summary>
    /// Each call appends one text and returns the same instance for chaining. The default layout
    /// combines the Left, Right, Top, Bottom and NewlineAfter flags.
    /// </summary>
    public CustomScreenDefinition WithText(String text, TextFont font = TextFont.Normal, TextLayout layout = TextLayout.Left | TextLayout.Right | TextLayout.Top | TextLayout.Bottom | TextLayout.NewlineAfter)
    {
      if (Texts == null)
        Texts = new List<TextField>();

      Texts.Add(new TextField() { Text = text, Font = font, Layout = layout });

      return this;
    }

    /// <summary>
    /// A null array leaves the screen unchanged and does not create Commands. Each button gets a
    /// Command with no text, so the button is written without txt.
    /// </summary>
    public CustomScreenDefinition WithButtons(ButtonType[] array)
    {
      if (null == array)
        return this;

      if (Commands == null)
        Commands = new List<Command>();

      foreach (var button in array)
        Commands.Add(new Command() { Button = button });

      return this;
    }

    public CustomScreenDefinition WithButton(ButtonType btn, String text = null)
    {
      if (this.Commands == null)
        this.Commands = new List<Command>();

      this.Commands.Add(new Command() { Button = btn, ButtonText = text });

      return this;
    }

    /// <summary>
    /// Members are written in a fixed order: title, timeout, keybeep, backlight_lcd, backlight_key,
    /// texts, commands. A null member is left out entirely.
    /// </summary>
    public override string ToJson()
    {
      StringBuilder sb = new StringBuilder();

      sb.Append("{");
      if (this.Title != null)
      {
        sb.AppendFormat("\"title\":{0},", this.Title.ToJson());
      }
      if (this.Timeout != null)
      {
        sb.AppendFormat("\"timeout\":{0},", this.Timeout.Value);
      }
      if (this.KeyBeep != null)
      {
        sb.AppendFormat("\"keybeep\":{0},", this.KeyBeep.Value ? "true" : "false");
      }
      if (this.BacklightLcd != null)
      {
        sb.AppendFormat("\"backlight_lcd\":{0},", this.BacklightLcd.Value);
      }
      if (this.BacklightKeyboard != null)
      {
        sb.AppendFormat("\"backlight_key\":{0},", this.BacklightKeyboard.Value);
      }
      if (this.Texts != null)
      {
        sb.Append("\"texts\":[");
        foreach (TextField text in this.Texts)
        {
          sb.AppendFormat("{0},", text.ToJson());
        }

        // For an empty list the last character is '[', nothing is removed, and the output is
        // "texts":[].
        if (sb[sb.Length - 1] == ',')
        {
          sb.Remove(sb.Length - 1, 1);
        }
        sb.Append("],");
      }
      if (this.Commands != null)
      {
        sb.Append("\"commands\":[");
        foreach (Command command in this.Commands)
        {
          sb.AppendFormat("{0},", command.ToJson());
        }

        if (sb[sb.Length - 1] == ',')
        {
          sb.Remove(sb.Length - 1, 1);
        }
        sb.Append("],");
      }

      // Removes the comma after the last member written. If every member is null the result is
      // "{}".
      if (sb[sb.Length - 1] == ',')
      {
        sb.Remove(sb.Length - 1, 1);
      }

      sb.Append("}");

      return sb.ToString();
    }


    /// <summary>
    /// The title line is written only when its text is non-empty. The base call comes last, so
    /// Timeout and Commands follow the texts in the dump.
    /// </summary>
    protected override void DumpToString(StringBuilder sb)
    {
      sb.AppendLine(string.Format("CustomScreen:"));

      if (this.Title != null && !string.IsNullOrEmpty(this.Title.Text))
      {
        sb.AppendLine(string.Format("Title     : '{0}'", this.Title.Text));
      }

      if (this.Texts != null)
      {
        Texts.ForEach(x => sb.AppendLine(string.Format("Text      : '{0}'", x.Text)));
      }
      base.DumpToString(sb);
    }
  }
  #endregion
}
