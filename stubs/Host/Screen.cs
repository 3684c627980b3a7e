// Stands in for the phone's screen and touch (Xamarin.Forms' Android renderers): the shown page as an
// indented text tree, and what a finger does (tap, typing, the back key) plus what the question page's
// JavaScript hands the HybridWebView, as text commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Bueffeln.Controls;
using Bueffeln.Platform;
using Xamarin.Forms;

namespace Bueffeln.Host
{
    public static class Screen
    {
        /// <summary>A shown element.</summary>
        class Node
        {
            public Element Element;
            public int Depth;
            public string Text;
        }

        /// <summary>The list each realized list item belongs to.</summary>
        static readonly Dictionary<Element, Element> owners = new Dictionary<Element, Element>();

        /// <summary>The visible page: one line per element (type, "text", disabled), children indented.</summary>
        public static string Tree()
        {
            string tree = null;
            PlatformInit.Invoke(() => tree = string.Join(Environment.NewLine, Nodes().Select(a =>
                new string(' ', 2 * a.Depth) + a.Element.GetType().Name + (a.Text == null ? "" : " \"" + a.Text + "\"")
                + (a.Element is VisualElement v && !v.IsEnabled ? " (disabled)" : ""))));
            return tree;
        }

        /// <summary>Runs one command (tap, enter, web, back, show) and waits until the app is idle; an error text or null.</summary>
        public static string Execute(string line)
        {
            var parts = (line ?? "").Trim().Split(' ', 2);
            string args = parts.Length > 1 ? parts[1].Trim() : "";
            string error = null;
            // A touch is work posted to the main thread, as on the phone (what it leaves uncaught is the main thread's unhandled
            // exception); the empty Invoke behind it returns once it has run.
            PlatformInit.MainThread.Post(_ =>
            {
                switch (parts[0])
                {
                    case "tap": error = Tap(args); break;
                    case "enter": error = Enter(args); break;
                    case "web": error = Web(args); break;
                    case "back": Phone.Back(); break;
                    case "show": break;
                    default: error = "commands: tap TEXT | enter LABEL VALUE | web ACTION DATA | back | show | quit"; break;
                }
            }, null);
            PlatformInit.Invoke(() => { });
            WaitIdle();
            return error;
        }

        /// <summary>Waits until the main thread is quiet and no progress overlay is shown any more.</summary>
        public static void WaitIdle()
        {
            var end = DateTime.UtcNow.AddSeconds(60);
            do
            {
                PlatformInit.WaitIdle();
            }
            while (OverlayHelper.CurrentViewKey == "ProgressOverlay" && OverlayHelper.IsOverlayOpen?.Invoke() == true && DateTime.UtcNow < end);
        }

        static string Tap(string text)
        {
            var nodes = Nodes();
            var shown = Shown(text, nodes);
            // The front-most element showing the text that can be tapped.
            var action = shown.Select(a => TapAction(a.Element) ?? InnerTapAction(a.Element)).LastOrDefault(a => a != null);
            if (shown.Count == 0 || action == null)
                return shown.Count == 0 ? "nothing shows \"" + text + "\"" : "\"" + text + "\" cannot be tapped";
            action();
            return null;
        }

        /// <summary>What a finger on the element does: its own or its nearest ancestor's button, switch, gesture, command or list row.</summary>
        static Action TapAction(Element element)
        {
            for (Element e = element; e != null; e = e.Parent ?? Owner(e))
            {
                var target = e;
                if (e is Button button)
                    return () => ((IButtonController)button).SendClicked();
                if (e is Switch sw)
                    return () => sw.IsToggled = !sw.IsToggled;
                if (e is Xamarin.Forms.CheckBox box)
                    return () => box.IsChecked = !box.IsChecked;
                var tap = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (tap != null)
                    return () => typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(tap, new object[] { target });
                var command = e.GetType().GetField("CommandProperty", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy)?.GetValue(null) as BindableProperty;
                if (command != null && e.GetValue(command) is ICommand cmd)
                {
                    var parameter = e.GetType().GetField("CommandParameterProperty", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy)?.GetValue(null) as BindableProperty;
                    return () => cmd.Execute(parameter == null ? null : target.GetValue(parameter));
                }
                if (e is Cell cell && cell.Parent is ListView list)
                    return () => TapRow(list, cell);
                if (Owner(e) is CollectionView collection)
                    return () => collection.SelectedItem = target.BindingContext;
            }
            return null;
        }

        /// <summary>A finger on an element that takes no tap lands on its content: the first visible inner element with a tap gesture.</summary>
        static Action InnerTapAction(Element element) => Children(element).Where(a => !(a is VisualElement v) || v.IsVisible)
            .Select(a => (a as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().Any() == true ? TapAction(a) : InnerTapAction(a)).FirstOrDefault(a => a != null);

        /// <summary>The row tap as the ListView renderer reports it (ItemTapped and ItemSelected).</summary>
        static void TapRow(ListView list, Cell cell)
        {
            var item = cell.BindingContext;
            var groups = list.IsGroupingEnabled ? list.ItemsSource.Cast<IEnumerable>().ToList() : new List<IEnumerable> { list.ItemsSource };
            for (int group = 0; group < groups.Count; group++)
            {
                int index = groups[group].Cast<object>().ToList().IndexOf(item);
                if (index >= 0)
                {
                    list.NotifyRowTapped(group, index, cell);
                    return;
                }
            }
        }

        static string Enter(string args)
        {
            var match = Regex.Match(args, "^(\"(?<label>[^\"]*)\"|(?<label>\\S+))\\s*(?<value>.*)$");
            string label = match.Groups["label"].Value;
            var nodes = Nodes();
            var field = nodes.FirstOrDefault(a => (a.Element as InputView)?.Placeholder?.IndexOf(label, StringComparison.OrdinalIgnoreCase) >= 0);
            if (field == null)
            {
                int at = nodes.FindIndex(a => a.Text?.IndexOf(label, StringComparison.OrdinalIgnoreCase) >= 0);
                field = at < 0 ? null : nodes.Skip(at).FirstOrDefault(a => a.Element is Entry || a.Element is Editor);
            }
            if (!(field?.Element is InputView input))
                return "no field \"" + label + "\"";
            input.Text = match.Groups["value"].Value;
            // The keyboard's return key ends the input.
            (input as Entry)?.SendCompleted();
            return null;
        }

        static string Web(string args)
        {
            var parts = args.Split(' ', 2);
            var web = Nodes().LastOrDefault(a => a.Element is HybridWebView)?.Element as HybridWebView;
            if (web == null)
                return "no web view shown";
            web.InvokeAction(parts[0] + "_" + (parts.Length > 1 ? parts[1] : ""));
            return null;
        }

        /// <summary>The elements showing exactly the text, else those containing it; TYPE#N is the n-th element of that type.</summary>
        static List<Node> Shown(string text, List<Node> all)
        {
            var typed = Regex.Match(text, "^(\\w+)#(\\d+)$");
            if (typed.Success)
                return all.Where(a => a.Element.GetType().Name == typed.Groups[1].Value).Skip(int.Parse(typed.Groups[2].Value) - 1).Take(1).ToList();
            var nodes = all.Where(a => string.Equals(a.Text?.Trim(), text, StringComparison.OrdinalIgnoreCase)).ToList();
            return nodes.Count > 0 ? nodes : all.Where(a => a.Text?.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
        }

        static Element Owner(Element e) => owners.TryGetValue(e, out var owner) ? owner : null;

        static List<Node> Nodes()
        {
            var nodes = new List<Node>();
            if (Phone.App?.MainPage != null)
                Walk(Phone.App.MainPage, 0, nodes);
            if (Renderer.Alert is Page alert)
                Walk(alert, 0, nodes);
            return nodes;
        }

        static void Walk(Element element, int depth, List<Node> nodes)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            string text = TextOf(element);
            if (text != null || Shown(element))
            {
                nodes.Add(new Node { Element = element, Depth = depth++, Text = text });
            }
            foreach (var child in Children(element))
            {
                Walk(child, depth, nodes);
            }
        }

        /// <summary>Elements shown without text: the app's own views and the controls a user works (a polygon is drawn as an arrow to tap).</summary>
        static bool Shown(Element element) =>
            element is Page || element is Button || element is InputView || element is Switch || element is Xamarin.Forms.CheckBox || element is Picker || element is HybridWebView
            || element is Xamarin.Forms.Shapes.Polygon
            || (element.GetType().Namespace?.StartsWith("Bueffeln") == true && !(element is ContentViewSelector));

        static IEnumerable<Element> Children(Element element)
        {
            switch (element)
            {
                case ListView list:
                    if (list.Header is View header)
                        yield return header;
                    ITemplatedItemsList<Cell> templated = list.TemplatedItems;
                    for (int i = 0; i < templated.Count; i++)
                    {
                        yield return templated[i];
                        if (list.IsGroupingEnabled)
                            foreach (Cell cell in templated.GetGroup(i))
                                yield return cell;
                    }
                    if (list.Footer is View footer)
                        yield return footer;
                    break;
                case ViewCell viewCell:
                    yield return viewCell.View;
                    break;
                case ItemsView items when items.ItemTemplate != null && items.ItemsSource != null:
                    foreach (var item in items.ItemsSource)
                    {
                        var template = items.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : items.ItemTemplate;
                        var view = (View)template.CreateContent();
                        view.BindingContext = item;
                        owners[view] = items;
                        yield return view;
                    }
                    break;
                default:
                    foreach (var child in ((IElementController)element).LogicalChildren)
                        yield return child;
                    break;
            }
        }

        static string TextOf(Element element)
        {
            switch (element)
            {
                case Label label:
                    return label.FormattedText?.ToString() ?? label.Text;
                case Button button:
                    return button.Text;
                case InputView input:
                    return (string.IsNullOrEmpty(input.Placeholder) ? "" : "[" + input.Placeholder + "] ") + input.Text;
                case Switch sw:
                    return sw.IsToggled ? "on" : "off";
                case Xamarin.Forms.CheckBox box:
                    return box.IsChecked ? "checked" : "unchecked";
                case Picker picker:
                    return picker.SelectedItem?.ToString();
                case TextCell cell:
                    return cell.Text;
                case HybridWebView web:
                    var html = Regex.Replace(web.Html ?? "", "<(script|style)[^>]*>.*?</\\1>|<[^>]*>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    return Regex.Replace(System.Net.WebUtility.HtmlDecode(html), "\\s+", " ").Trim();
                case Image image:
                    return ImageName(image.Source);
                default:
                    return null;
            }
        }

        /// <summary>The picture's file name: a file source's file, or the resource a stream source was made from.</summary>
        static string ImageName(ImageSource source)
        {
            string name = (source as FileImageSource)?.File ?? ResourceName((source as StreamImageSource)?.Stream?.Target, 3);
            return name == null ? null : Regex.Replace(name, "^.*\\.Images\\.", "");
        }

        /// <summary>The first string kept by the closure that opens the stream (ImageSource.FromResource's resource name).</summary>
        static string ResourceName(object closure, int depth)
        {
            if (closure == null || depth == 0)
                return null;
            var values = closure.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Select(a => a.GetValue(closure)).ToList();
            return values.OfType<string>().FirstOrDefault() ?? values.OfType<Delegate>().Select(a => ResourceName(a.Target, depth - 1)).FirstOrDefault(a => a != null);
        }
    }
}
