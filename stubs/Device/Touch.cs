// Stands in for the phone's touch screen and keyboard: what a tap or typing does to a control, the
// way Xamarin.Forms' Android renderers pass it on (SendClicked, SendTapped, IsFocusedPropertyKey,
// SetValueFromRenderer, SendCompleted). Runs on the main thread.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Headless;
using Xamarin.Forms;

namespace DeviceStandIn
{
    // A command the user gave that cannot be carried out; shown as "Error: ..." before the screen.
    sealed class CommandException : Exception
    {
        public CommandException(string message) : base(message)
        {
        }
    }

    sealed class Touch
    {
        readonly PageTracker tracker;

        public Touch(PageTracker tracker)
        {
            this.tracker = tracker;
        }

        // Lines shown before the next screen, e.g. that a tap did nothing.
        public List<string> Notes { get; } = new List<string>();

        public void RequireEnabled(bool enabled, string name)
        {
            if (!enabled)
                throw new CommandException("\"" + name + "\" is disabled");
        }

        public void Click(Button button, string name)
        {
            RequireEnabled(button.IsEnabled, name);
            var controller = (IButtonController)button;
            controller.SendPressed();
            controller.SendReleased();
            controller.SendClicked();
        }

        public void SendTap((TapGestureRecognizer Gesture, View View)? target)
        {
            var (gesture, view) = target.Value;
            RequireEnabled(view.IsEnabled, "the tapped view");
            gesture.SendTapped(view);
        }

        public void SetValue(Element element, BindableProperty property, object value) =>
            ((IElementController)element).SetValueFromRenderer(property, value);

        public void Focus(InputView input, string name)
        {
            RequireEnabled(input.IsEnabled, name);
            if (input.IsReadOnly)
            {
                Notes.Add("Note: \"" + name + "\" is read-only; the tap did nothing");
                return;
            }
            tracker.SetFocus(input, true);
        }

        // Typing as on the phone: focus the field, put the text in, then the keyboard's done key
        // (an Entry loses focus and gets Completed; an Editor gets Completed as it loses focus).
        public void TypeText(InputView input, string text)
        {
            RequireEnabled(input.IsEnabled, "the field");
            if (input.IsReadOnly)
                throw new CommandException("the field is read-only");
            if (input.MaxLength >= 0 && text.Length > input.MaxLength)
                text = text.Substring(0, input.MaxLength);
            tracker.SetFocus(input, true);
            SetValue(input, InputView.TextProperty, text);
            if (input is Entry entry)
            {
                tracker.SetFocus(entry, false);
                ((IEntryController)entry).SendCompleted();
            }
            else if (input is Editor editor)
            {
                ((IEditorController)editor).SendCompleted();
                tracker.SetFocus(editor, false);
            }
        }

        // A tap on a picker opens its list as a dialog, as Android's picker does.
        public void OpenPicker(Picker picker, string title)
        {
            RequireEnabled(picker.IsEnabled, title.Length > 0 ? title : "Picker");
            var items = picker.Items.ToList();
            const string cancel = "Cancel";
            tracker.SetFocus(picker, true);
            Phone.Show(new Overlay(OverlayKind.Dialog, title, null, items.Concat(new[] { cancel }).ToList(), pressed =>
            {
                int index = items.IndexOf(pressed);
                if (index >= 0)
                    SetValue(picker, Picker.SelectedIndexProperty, index);
                tracker.SetFocus(picker, false);
            }, cancel));
        }

        public void Choose(Picker picker, string value)
        {
            RequireEnabled(picker.IsEnabled, "Picker");
            var items = picker.Items.ToList();
            int index = items.IndexOf(value);
            if (index < 0)
                index = items.FindIndex(i => string.Equals(i, value, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
                throw new CommandException("the picker has no item \"" + value + "\"; it has: " + string.Join(", ", items.Select(i => "\"" + i + "\"")));
            SetValue(picker, Picker.SelectedIndexProperty, index);
        }

        static readonly string[] DateFormats = { "yyyy-MM-dd", "yyyy-M-d", "d-M-yyyy", "d/M/yyyy", "d.M.yyyy" };

        public void SetDate(DatePicker picker, string text)
        {
            RequireEnabled(picker.IsEnabled, "DatePicker");
            if (!DateTime.TryParseExact(text.Trim(), DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                throw new CommandException("not a date: \"" + text + "\" (use yyyy-MM-dd)");
            SetValue(picker, DatePicker.DateProperty, date.Date);
        }

        public void SetTime(TimePicker picker, string text)
        {
            RequireEnabled(picker.IsEnabled, "TimePicker");
            if (!TimeSpan.TryParseExact(text.Trim(), new[] { @"h\:mm", @"hh\:mm", @"h\:mm\:ss", @"hh\:mm\:ss" }, CultureInfo.InvariantCulture, out var time)
                || time < TimeSpan.Zero || time >= TimeSpan.FromDays(1))
                throw new CommandException("not a time: \"" + text + "\" (use HH:mm)");
            SetValue(picker, TimePicker.TimeProperty, time);
        }
    }
}
