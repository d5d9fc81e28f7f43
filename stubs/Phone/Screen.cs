// The phone stand-in (stands in for the phone that hosts the app): the current page as text, each thing a person
// can act on numbered, and the commands a person gives (tap, type, pick, map, menu, back).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;

namespace Phone;
public static partial class Host
{
    /// <summary>
    /// Stands in for the touch screen: Render writes the page a person would see as indented text
    /// and numbers each control they can act on. Run applies one command to a control by its number
    /// from the latest Render, then settles and renders again.
    /// </summary>
    public const string Help = "comandos: <n> | type <n> <texto> | pick <n> <item|índice|dd/MM/aaaa> | map <n> <lat> <lon> | menu | back | quit";
    static List<object> _targets;
    static StringBuilder _o;
    static string _ind;

    sealed record Row(ListView List, int Group, int Index, Cell Cell);

    /// <summary>What a person sees: a flyout page's flyout when open, else its detail; a navigation page's current page.</summary>
    public static Page CurrentPage => Leaf(Root);

    static Page Leaf(Page p) => p switch
    {
        FlyoutPage f => Leaf(f.IsPresented ? f.Flyout : f.Detail),
        NavigationPage n => Leaf(n.CurrentPage),
        _ => p
    };

    /// <summary>The current page as text; [n] numbers what a person can act on.</summary>
    public static string Render()
    {
        Start();
        (_targets, _o, _ind) = (new(), new(), "");
        var p = CurrentPage;
        if (p == null) return "(sem tela)\n";
        Line($"=== {p.Title} ===");
        if (p.IsBusy) Line("(carregando…)");
        if (Acr.UserDialogs.UserDialogs.Instance.Loading is { } l) Line($"({l}… a tela está bloqueada)");
        Walk(p, null);
        return _o.ToString();
    }

    static int Add(object target) { _targets.Add(target); return _targets.Count; }
    static void Line(string s) => _o.Append(_ind).AppendLine(s);
    static string F(double d) => d.ToString(CultureInfo.InvariantCulture);

    /// <summary>Writes an element; in a row (labels not null) label texts join the row's line.</summary>
    static void Walk(Element e, List<string> labels)
    {
        if (e == null || e is VisualElement { IsVisible: false }) return;
        if (labels == null && e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) { Item(v, "toque: ", v); return; }
        switch (e)
        {
            case Label l:
                var t = l.FormattedText?.ToString() ?? l.Text;
                if (!string.IsNullOrWhiteSpace(t)) { if (labels != null) labels.Add(t.Trim()); else Line(t.Trim()); }
                return;
            case Button b: Line($"[{Add(b)}] botão: {b.Text}{(b.IsEnabled ? "" : " (inativo)")}"); return;
            case Entry x: Line($"[{Add(x)}] campo {x.Placeholder}: {(x.IsPassword && !string.IsNullOrEmpty(x.Text) ? "****" : x.Text)}"); return;
            case Editor x: Line($"[{Add(x)}] texto {x.Placeholder}: {x.Text}"); return;
            case Switch x: Line($"[{Add(x)}] chave: {(x.IsToggled ? "ligada" : "desligada")}"); return;
            case Picker x:
                Line($"[{Add(x)}] escolha {x.Title}: {x.Items.ElementAtOrDefault(x.SelectedIndex) ?? "—"} (opções: {string.Join("; ", x.Items.Take(8))}{(x.Items.Count > 8 ? "; …" : "")})");
                return;
            case DatePicker x: Line($"[{Add(x)}] data: {x.Date:dd/MM/yyyy}"); return;
            case Image x: if (x.Source != null) Line("imagem: " + Source(x.Source)); return;
            case Map m:
                var pins = m.Pins.Select(p => $"{p.Label} ({F(p.Position.Latitude)}, {F(p.Position.Longitude)})");
                Line($"[{Add(m)}] mapa: pinos: {(m.Pins.Count == 0 ? "nenhum" : string.Join("; ", pins))}");
                return;
            case ListView lv: Rows(lv); return;
            case TextCell c: labels?.Add(string.IsNullOrEmpty(c.Detail) ? c.Text : c.Text + " — " + c.Detail); return;
        }
        var kids = ((IElementController)e).LogicalChildren.AsEnumerable();
        foreach (var k in e is Grid ? kids.OrderBy(Grid.GetRow).ThenBy(Grid.GetColumn) : kids) Walk(k, labels);
    }

    static string Source(ImageSource s) => s switch
    {
        FileImageSource f => "arquivo " + f.File,
        UriImageSource u => "uri " + u.Uri,
        StreamImageSource => "stream",
        _ => s.GetType().Name
    };

    /// <summary>A numbered line of the labels inside; other things inside below it, indented.</summary>
    static void Item(object target, string kind, Element content)
    {
        int n = Add(target);
        var (outer, ind) = (_o, _ind);
        (_o, _ind) = (new StringBuilder(), ind + "    ");
        var labels = new List<string>();
        Walk(content, labels);
        var inner = _o;
        (_o, _ind) = (outer, ind);
        var off = target is not Row r ? "" : (r.Cell.IsEnabled ? "" : " (inativo)")
            + (r.Index >= 0 && r.List.SelectedItem != null && r.List.SelectedItem == r.Cell.BindingContext ? " (selecionado)" : "");
        Line($"[{n}] {kind}{string.Join(" | ", labels)}{off}");
        _o.Append(inner);
    }

    static void Rows(ListView lv)
    {
        ITemplatedItemsList<Cell> items = lv.TemplatedItems;
        if (!lv.IsGroupingEnabled)
            for (int i = 0; i < items.Count; i++) Item(new Row(lv, 0, i, items[i]), "", items[i]);
        else
            for (int g = 0; g < items.Count; g++)
            {
                var group = items.GetGroup(g);
                var head = group.HeaderContent;
                if (head != null) Item(new Row(lv, g, -1, head), "# ", head);
                else Line("# " + group.Name);
                for (int i = 0; i < group.Count; i++) Item(new Row(lv, g, i, group[i]), "", group[i]);
            }
    }

    /// <summary>Runs a command as a person gives it, waits until the app has settled, returns the new screen.</summary>
    public static string Run(string command)
    {
        Start();
        if (_targets == null) Render();
        string said = null;
        OnMain(() => said = Exec(command.Trim()));
        Settle();
        return (said == null ? "" : said + "\n") + Render();
    }

    static string Exec(string line)
    {
        var a = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (a.Length == 0) return null;
        var shown = new List<Page>();
        Shown(Root, shown);
        var fly = shown.OfType<FlyoutPage>().FirstOrDefault();
        switch (a[0])
        {
            case "menu":
                if (fly == null) return "(esta tela não tem menu)";
                fly.IsPresented = true;
                return null;
            case "back":
                if (fly is { IsPresented: true }) fly.IsPresented = false;
                else if (Root == null || !Root.SendBackButtonPressed()) return "(nada a voltar)";
                return null;
            case "type" when a.Length > 1:
                if (Target(a[1]) is not InputView iv) return "(não é um campo)";
                iv.Text = a.Length > 2 ? a[2] : "";
                return null;
            case "pick" when a.Length > 2:
                switch (Target(a[1]))
                {
                    case Picker x:
                        // An item's text, ignoring case, wins over a zero-based index: with items
                        // A, 2, C, "pick n 2" selects the item 2 (the second), and "pick n 0"
                        // selects A.
                        int i = x.Items.IndexOf(x.Items.FirstOrDefault(s => string.Equals(s, a[2], StringComparison.CurrentCultureIgnoreCase)));
                        if (i < 0 && (!int.TryParse(a[2], out i) || i < 0 || i >= x.Items.Count)) return "(item inexistente)";
                        x.SelectedIndex = i;
                        return null;
                    case DatePicker x:
                        if (!DateTime.TryParseExact(a[2], "dd/MM/yyyy", CultureInfo.CurrentCulture, DateTimeStyles.None, out var d)) return "(data: dd/MM/aaaa)";
                        x.Date = d;
                        return null;
                    default: return "(não é uma escolha)";
                }
            case "map" when a.Length > 2:
                var ll = a[2].Replace(',', '.').Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(x => double.TryParse(x, CultureInfo.InvariantCulture, out var d) ? d : double.NaN).ToArray();
                if (Target(a[1]) is not Map m) return "(não é um mapa)";
                if (ll.Length != 2 || ll.Any(double.IsNaN)) return "(map <n> <lat> <lon>)";
                m.SendMapClicked(new Position(ll[0], ll[1]));
                return null;
            default:
                return a.Length == 1 && int.TryParse(a[0], out _) ? Tap(Target(a[0])) : Help;
        }
    }

    static object Target(string n) => int.TryParse(n, out var i) && i > 0 ? _targets.ElementAtOrDefault(i - 1) : null;

    static string Tap(object target)
    {
        switch (target)
        {
            case null: return "(número inexistente)";
            case Button b: ((IButtonController)b).SendClicked(); return null;
            case Switch s: s.IsToggled = !s.IsToggled; return null;
            case Row { Cell.IsEnabled: false }: return "(inativo)";
            // Rows with an index go through NotifyRowTapped, as the list's own tap would; a group
            // header has index -1 and falls through to its view's tap recognizers.
            case Row { Index: >= 0 } r: r.List.NotifyRowTapped(r.Group, r.Index, r.Cell); return null;
            case Row r: target = (r.Cell as ViewCell)?.View; break;
        }
        // Unlike a touch, which lands on whatever lies under the finger, this fires the first tap
        // recognizer found in the view or its descendants.
        if (target is View view)
            foreach (var v in ((IElementController)view).Descendants().Prepend(view).OfType<View>())
                if (v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is { } g) { g.SendTapped(v); return null; }
        switch (target)
        {
            case Picker p: return "opções: " + string.Join("; ", p.Items.Select((s, i) => $"{i} {s}")) + " (pick <n> <item>)";
            case DatePicker: return "(pick <n> dd/MM/aaaa)";
            case Map: return "(map <n> <lat> <lon>)";
            case InputView: return "(type <n> <texto>)";
            default: return null;
        }
    }
}
