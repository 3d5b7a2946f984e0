// Stands in for the phone's display: reads what the user would see of the top page and the
// overlays in front of it, as the lines Program.cs documents, and remembers for each line what a
// tap or typing does to it. Read on the main thread.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Headless;
using Xamarin.Forms;

namespace DeviceStandIn
{
    // One thing on screen. Line is null for a tappable thing shown only as part of a row.
    sealed class ScreenItem
    {
        public string Line;
        public int? Row;
        public Element Element;
        public List<string> Keys = new List<string>();
        public Action Tap;
        public Action<string> Type;
        public bool IsPlainLabel;
    }

    sealed class Screen
    {
        public readonly List<string> Header = new List<string>();
        public readonly List<ScreenItem> Items = new List<ScreenItem>();
        public IReadOnlyList<Overlay> Overlays = Array.Empty<Overlay>();

        public IEnumerable<string> Lines()
        {
            foreach (var line in Header)
                yield return line;
            foreach (var item in Items)
            {
                if (item.Line != null)
                    yield return item.Line;
            }
            foreach (var overlay in Overlays)
                yield return OverlayLine(overlay);
        }

        static string OverlayLine(Overlay o)
        {
            var buttons = string.Concat(o.Buttons.Select(b => " [" + ScreenReader.Clean(b) + "]"));
            var message = ScreenReader.Clean(o.Message);
            switch (o.Kind)
            {
                case OverlayKind.Loading:
                    return message.Length > 0 ? "Loading: " + message : "Loading";
                case OverlayKind.Toast:
                    return "Toast: " + message;
                case OverlayKind.Call:
                    return "Phone: calling " + message + buttons;
                case OverlayKind.Browser:
                    return "Browser: " + message + buttons;
                default:
                    var title = ScreenReader.Clean(o.Title);
                    var head = title.Length > 0 ? "Dialog \"" + title + "\":" : "Dialog:";
                    return head + (message.Length > 0 ? " " + message : "") + buttons;
            }
        }
    }

    sealed class ScreenReader
    {
        readonly PageTracker tracker;
        readonly Touch touch;
        Screen screen;
        int rowNumber;

        public ScreenReader(PageTracker tracker, Touch touch)
        {
            this.tracker = tracker;
            this.touch = touch;
        }

        public Screen Read()
        {
            screen = new Screen();
            rowNumber = 0;
            var chain = tracker.Chain();
            if (chain.Count == 0)
            {
                screen.Header.Add("== (no page) ==");
            }
            else
            {
                var page = chain[chain.Count - 1];
                var title = Clean(page.Title);
                screen.Header.Add("== " + (title.Length > 0 ? title : "(no title)") + " ==");
                // The innermost page that has a background colour is what shows.
                var background = chain.AsEnumerable().Reverse().FirstOrDefault(p => p.BackgroundColor != Color.Default);
                if (background != null)
                    screen.Header.Add("Background: " + ColorText(background.BackgroundColor));
                foreach (var item in page.ToolbarItems)
                    AddToolbarItem(item);
                Walk(page);
            }
            screen.Overlays = Phone.Overlays;
            return screen;
        }

        // Multi-line text is shown on one line, its lines joined by " / ".
        public static string Clean(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            var lines = text.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None)
                .Select(l => l.Trim()).Where(l => l.Length > 0);
            return string.Join(" / ", lines);
        }

        void Walk(Element element)
        {
            if (element is VisualElement visual)
            {
                if (!IsShown(visual))
                    return;
                tracker.Hook(visual);
            }
            switch (element)
            {
                case Label label:
                    AddLabel(label);
                    return;
                case Button button:
                    AddButton(button);
                    return;
                case ImageButton imageButton:
                    AddImageButton(imageButton);
                    return;
                case Image image:
                    AddImage(image);
                    return;
                case Entry entry:
                    AddInput(entry, "Entry", entry.Placeholder, entry.IsPassword);
                    return;
                case Editor editor:
                    AddInput(editor, "Editor", editor.Placeholder, false);
                    return;
                case Switch toggle:
                    AddToggle(toggle, "Switch", toggle.IsToggled, () => touch.SetValue(toggle, Switch.IsToggledProperty, !toggle.IsToggled));
                    return;
                case CheckBox box:
                    AddToggle(box, "CheckBox", box.IsChecked, () => touch.SetValue(box, CheckBox.IsCheckedProperty, !box.IsChecked));
                    return;
                case Picker picker:
                    AddPicker(picker);
                    return;
                case DatePicker datePicker:
                    AddDatePicker(datePicker);
                    return;
                case TimePicker timePicker:
                    AddTimePicker(timePicker);
                    return;
                case ListView list:
                    AddList(list);
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                if (child is VisualElement)
                    Walk(child);
            }
        }

        // Only what is visible with all its parents: IsVisible, no zero size requested, and not in
        // a Grid row or column of size 0.
        static bool IsShown(VisualElement v)
        {
            if (!v.IsVisible || v.WidthRequest == 0 || v.HeightRequest == 0)
                return false;
            if (v.Parent is Grid grid)
            {
                int column = Grid.GetColumn(v), columnSpan = Math.Max(1, Grid.GetColumnSpan(v));
                int row = Grid.GetRow(v), rowSpan = Math.Max(1, Grid.GetRowSpan(v));
                if (IsZero(grid.ColumnDefinitions.Select(d => d.Width).Skip(column).Take(columnSpan).ToList()))
                    return false;
                if (IsZero(grid.RowDefinitions.Select(d => d.Height).Skip(row).Take(rowSpan).ToList()))
                    return false;
            }
            return true;
        }

        static bool IsZero(List<GridLength> lengths) =>
            lengths.Count > 0 && lengths.All(l => l.IsAbsolute && l.Value == 0);

        ScreenItem Add(Element element, string line, params string[] keys)
        {
            var item = new ScreenItem { Line = line, Element = element };
            item.Keys.AddRange(keys.Select(Clean).Where(k => k.Length > 0));
            screen.Items.Add(item);
            return item;
        }

        void AddToolbarItem(ToolbarItem item)
        {
            var text = Clean(item.Text);
            var line = "[Toolbar: " + text + "]" + (item.IsEnabled ? "" : " (disabled)");
            Add(item, line, text).Tap = () =>
            {
                touch.RequireEnabled(item.IsEnabled, text);
                ((IMenuItemController)item).Activate();
            };
        }

        void AddLabel(Label label)
        {
            var text = Clean(LabelText(label));
            if (text.Length == 0)
                return;
            var tap = TappableAncestor(label);
            if (tap == null)
            {
                Add(label, "Label: " + text, text).IsPlainLabel = true;
                return;
            }
            Add(label, "[Label: " + text + "]", text).Tap = () => touch.SendTap(tap);
        }

        static string LabelText(Label label)
        {
            if (label.FormattedText != null)
                return string.Concat(label.FormattedText.Spans.Select(s => s.Text));
            return label.Text;
        }

        void AddButton(Button button)
        {
            var text = Clean(button.Text);
            if (text.Length == 0)
                text = ImageName(button.ImageSource) ?? "Button";
            var line = "[" + text + "]" + (button.IsEnabled ? "" : " (disabled)");
            Add(button, line, text).Tap = () => touch.Click(button, text);
        }

        void AddImageButton(ImageButton button)
        {
            var name = ImageName(button.Source) ?? "ImageButton";
            var line = "[Image: " + name + "]" + (button.IsEnabled ? "" : " (disabled)");
            Add(button, line, name, System.IO.Path.GetFileNameWithoutExtension(name)).Tap = () =>
            {
                touch.RequireEnabled(button.IsEnabled, name);
                ((IButtonController)button).SendClicked();
            };
        }

        void AddImage(Image image)
        {
            var name = ImageName(image.Source);
            var tap = TappableAncestor(image);
            if (tap == null)
            {
                if (name != null)
                    Add(image, "Image: " + name, name).IsPlainLabel = true;
                return;
            }
            name = name ?? "(no source)";
            Add(image, "[Image: " + name + "]", name, System.IO.Path.GetFileNameWithoutExtension(name)).Tap = () => touch.SendTap(tap);
        }

        static string ImageName(ImageSource source)
        {
            switch (source)
            {
                case null:
                    return null;
                case FileImageSource file:
                    return string.IsNullOrEmpty(file.File) ? null : file.File;
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                case FontImageSource font:
                    return font.Glyph;
                default:
                    return "(image)";
            }
        }

        void AddInput(InputView input, string kind, string placeholder, bool password)
        {
            var text = input.Text ?? string.Empty;
            var shown = password ? new string('*', text.Length) : Clean(text);
            var head = string.IsNullOrEmpty(placeholder) ? kind + ":" : kind + " \"" + Clean(placeholder) + "\":";
            var line = head + (shown.Length > 0 ? " " + shown : "") + Flags(input, input.IsReadOnly);
            var item = Add(input, line, placeholder, shown, kind);
            item.Tap = () => touch.Focus(input, Clean(placeholder));
            item.Type = value => touch.TypeText(input, value);
        }

        void AddToggle(View view, string kind, bool on, Action toggle)
        {
            var caption = Caption(view);
            var head = caption.Length > 0 ? kind + " \"" + caption + "\":" : kind + ":";
            var item = Add(view, head + (on ? " on" : " off") + Flags(view, false), caption, kind);
            item.Tap = () =>
            {
                touch.RequireEnabled(view.IsEnabled, kind);
                toggle();
            };
        }

        void AddPicker(Picker picker)
        {
            var title = Clean(picker.Title);
            var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count
                ? Clean(picker.Items[picker.SelectedIndex]) : string.Empty;
            var head = title.Length > 0 ? "Picker \"" + title + "\":" : "Picker:";
            var item = Add(picker, head + (selected.Length > 0 ? " " + selected : "") + Flags(picker, false),
                title, selected, Caption(picker), "Picker");
            item.Tap = () => touch.OpenPicker(picker, title);
            item.Type = value => touch.Choose(picker, value);
        }

        void AddDatePicker(DatePicker picker)
        {
            var caption = Caption(picker);
            var head = caption.Length > 0 ? "DatePicker \"" + caption + "\":" : "DatePicker:";
            var value = picker.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            var item = Add(picker, head + " " + value + Flags(picker, false), caption, value, "DatePicker");
            item.Tap = () => throw new CommandException("type a date into it: type DatePicker = yyyy-MM-dd");
            item.Type = text => touch.SetDate(picker, text);
        }

        void AddTimePicker(TimePicker picker)
        {
            var caption = Caption(picker);
            var head = caption.Length > 0 ? "TimePicker \"" + caption + "\":" : "TimePicker:";
            var value = picker.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture);
            var item = Add(picker, head + " " + value + Flags(picker, false), caption, value, "TimePicker");
            item.Tap = () => throw new CommandException("type a time into it: type TimePicker = HH:mm");
            item.Type = text => touch.SetTime(picker, text);
        }

        string Flags(VisualElement element, bool readOnly)
        {
            var flags = new List<string>();
            if (element == tracker.Focused)
                flags.Add("focused");
            if (readOnly)
                flags.Add("read-only");
            if (!element.IsEnabled)
                flags.Add("disabled");
            return flags.Count == 0 ? "" : " (" + string.Join(", ", flags) + ")";
        }

        // The text of the label right before a control in its layout (else right after it): what a
        // user reads as the control's name.
        static string Caption(View view)
        {
            if (!(view.Parent is Layout<View> layout))
                return string.Empty;
            var siblings = layout.Children;
            int index = siblings.IndexOf(view);
            foreach (int i in new[] { index - 1, index + 1 })
            {
                if (i >= 0 && i < siblings.Count && siblings[i] is Label label && label.IsVisible)
                    return Clean(LabelText(label));
            }
            return string.Empty;
        }

        // The tap gesture that a touch on this view reaches: its own or a parent's, up to the page
        // or the list row.
        static (TapGestureRecognizer Gesture, View View)? TappableAncestor(View view)
        {
            for (Element e = view; e != null && !(e is Page) && !(e is Cell); e = e.Parent)
            {
                if (e is View v)
                {
                    var gesture = v.GestureRecognizers.OfType<TapGestureRecognizer>()
                        .FirstOrDefault(g => g.NumberOfTapsRequired <= 1);
                    if (gesture != null)
                        return (gesture, v);
                }
            }
            return null;
        }

        void AddList(ListView list)
        {
            if (list.Header is View header)
                Walk(header);
            else if (list.Header != null)
                Add(list, "Label: " + Clean(list.Header.ToString()), list.Header.ToString()).IsPlainLabel = true;

            var items = list.TemplatedItems;
            var rows = new List<(Cell Cell, int Group, int Index)>();
            var groupTitles = new Dictionary<int, string>();
            if (list.IsGroupingEnabled)
            {
                for (int g = 0; g < items.Count; g++)
                {
                    var group = ((ITemplatedItemsList<Cell>)items).GetGroup(g);
                    groupTitles[rows.Count] = group.HeaderContent is TextCell text ? text.Text : null;
                    for (int i = 0; i < group.Count; i++)
                        rows.Add((group[i], g, i));
                }
            }
            else
            {
                for (int i = 0; i < items.Count; i++)
                    rows.Add((items[i], 0, i));
            }

            var info = rows.Count + (rows.Count == 1 ? " row" : " rows");
            if (list.IsPullToRefreshEnabled)
                info += ", pull to refresh";
            if (list.IsRefreshing)
                info += ", refreshing";
            if (!list.IsEnabled)
                info += ", disabled";
            Add(list, "List: " + info).Keys.Add("List");

            for (int r = 0; r < rows.Count; r++)
            {
                if (groupTitles.TryGetValue(r, out var groupTitle) && !string.IsNullOrEmpty(groupTitle))
                    Add(list, "Group: " + Clean(groupTitle), groupTitle).IsPlainLabel = true;
                AddRow(list, rows[r].Cell, rows[r].Group, rows[r].Index);
            }

            if (list.Footer is View footer)
                Walk(footer);
            else if (list.Footer != null)
                Add(list, "Label: " + Clean(list.Footer.ToString()), list.Footer.ToString()).IsPlainLabel = true;
        }

        void AddRow(ListView list, Cell cell, int group, int index)
        {
            int number = ++rowNumber;
            var parts = new List<string>();
            var inner = new List<ScreenItem>();
            switch (cell)
            {
                case TextCell textCell:
                    parts.Add(Clean(textCell.Text));
                    parts.Add(Clean(textCell.Detail));
                    break;
                case SwitchCell toggle:
                    parts.Add(Clean(toggle.Text));
                    parts.Add(toggle.On ? "on" : "off");
                    break;
                case EntryCell entry:
                    parts.Add(Clean(entry.Label));
                    parts.Add(Clean(entry.Text));
                    break;
                case ViewCell viewCell when viewCell.View != null:
                    RowParts(viewCell.View, parts, inner);
                    break;
            }
            var text = string.Join(" | ", parts.Where(p => p.Length > 0));
            if (text.Length == 0)
                text = "(empty row)";
            var selected = list.SelectionMode != ListViewSelectionMode.None && list.SelectedItem != null
                && Equals(list.SelectedItem, cell.BindingContext);
            var enabled = cell.IsEnabled && list.IsEnabled;
            var background = (cell as ViewCell)?.View?.BackgroundColor ?? Color.Default;
            var line = number + ". " + text + (background != Color.Default ? " (background " + ColorText(background) + ")" : "")
                + (selected ? " (selected)" : "") + (enabled ? "" : " (disabled)");
            var item = Add(list, line, new[] { text }.Concat(parts).ToArray());
            item.Row = number;
            item.Tap = () =>
            {
                touch.RequireEnabled(enabled, "row " + number);
                list.NotifyRowTapped(group, index, cell);
            };
            // Buttons, tappable labels and images in the row can also be tapped by their text.
            screen.Items.AddRange(inner);
        }

        void RowParts(Element element, List<string> parts, List<ScreenItem> inner)
        {
            if (element is VisualElement visual)
            {
                if (!IsShown(visual))
                    return;
                tracker.Hook(visual);
            }
            switch (element)
            {
                case Label label:
                    var text = Clean(LabelText(label));
                    if (text.Length == 0)
                        return;
                    parts.Add(text);
                    var tap = TappableAncestor(label);
                    if (tap != null)
                        inner.Add(new ScreenItem { Element = label, Keys = { text }, Tap = () => touch.SendTap(tap) });
                    return;
                case Button button:
                    var caption = Clean(button.Text);
                    parts.Add("[" + caption + "]");
                    inner.Add(new ScreenItem { Element = button, Keys = { caption }, Tap = () => touch.Click(button, caption) });
                    return;
                case Image image:
                    var imageTap = TappableAncestor(image);
                    var name = ImageName(image.Source);
                    if (imageTap != null && name != null)
                    {
                        parts.Add("[Image: " + name + "]");
                        inner.Add(new ScreenItem { Element = image, Keys = { name }, Tap = () => touch.SendTap(imageTap) });
                    }
                    return;
                case CheckBox box:
                    parts.Add(box.IsChecked ? "[x]" : "[ ]");
                    return;
                case Switch toggle:
                    parts.Add(toggle.IsToggled ? "on" : "off");
                    return;
                case Entry entry:
                    parts.Add(Clean(entry.Text));
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                RowParts(child, parts, inner);
        }

        static string ColorText(Color color)
        {
            int r = (int)Math.Round(color.R * 255), g = (int)Math.Round(color.G * 255), b = (int)Math.Round(color.B * 255);
            var text = "#" + r.ToString("X2") + g.ToString("X2") + b.ToString("X2");
            return color.A < 1 ? text + " (alpha " + color.A.ToString("0.##", CultureInfo.InvariantCulture) + ")" : text;
        }
    }
}
