/*
 * Builds the WPF element trees for the four post cards. Each public Build method passes a lambda
 * to BuildFrame, which resolves the theme's background, body and muted brushes, lays out a
 * full-size grid with a scaled content area above a footer, and then calls the lambda with the two
 * text brushes. Card bodies are laid out at the fixed DesignWidth, and the Viewbox only shrinks
 * them to fit the requested size, so font sizes and margins are design units rather than output
 * pixels. All text goes through Text, which applies a minimum font size and shared defaults.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using JyotishPro.Application.Operations;
using FortuneKit.Application.Operations;

namespace JyotishPro.Desktop.Rendering;

// SNS投稿素材を描く。全4種。
// 色はテーマごとの (背景色, 本文色, 補足色) の組で描く。
public static class SnsCardElementBuilder
{
    /// <summary>
    /// Fixed body width for every card. With 1080 output width and 7% padding on each side (75.6),
    /// 928.8 units are left, so a 940-wide body is always scaled down slightly, and a body that is
    /// too tall is scaled down further.
    /// </summary>
    private const double DesignWidth = 940.0;

    // --- 本日のパンチャンガ --------------------------------------------
    public static FrameworkElement BuildTodayPanchanga(
        SnsTodayPanchangaCard card, SnsCardColorThemeKind theme, PractitionerProfile profile,
        double width, double height)
    {
        // Single-day card: a muted date heading, a large bold nakshatra line, the tithi, then one
        // muted line that joins yoga, karana and vara.
        return BuildFrame(theme, profile, width, height, (fg, muted) =>
        {
            var body = new StackPanel { Width = DesignWidth, VerticalAlignment = VerticalAlignment.Center };
            body.Children.Add(Text($"{card.Date:yyyy年M月d日}のパンチャンガ", 40, muted, TextAlignment.Center));
            body.Children.Add(Text($"ナクシャトラ　{card.NakshatraLabel}", 60, fg, TextAlignment.Center, bold: true,
                margin: new Thickness(0, 34, 0, 0)));
            body.Children.Add(Text($"ティティ　{card.TithiLabel}", 40, fg, TextAlignment.Center,
                margin: new Thickness(0, 22, 0, 0)));
            // Only this line wraps, because the three labels together can run past the 940 width;
            // with wrapping they flow onto further lines inside the body.
            body.Children.Add(Text($"ヨーガ　{card.PanchangaYogaLabel}　／　カラナ　{card.KaranaLabel}　／　ヴァーラ　{card.VaraLabel}", 28, muted, TextAlignment.Center,
                wrap: true, margin: new Thickness(0, 30, 0, 0)));
            return body;
        });
    }

    // --- 今週のパンチャンガ（週替わり） ---------------------------------
    public static FrameworkElement BuildWeekPanchanga(
        SnsWeekPanchangaCard card, SnsCardColorThemeKind theme, PractitionerProfile profile,
        double width, double height)
    {
        return BuildFrame(theme, profile, width, height, (fg, muted) =>
        {
            var body = new StackPanel { Width = DesignWidth, VerticalAlignment = VerticalAlignment.Center };
            body.Children.Add(Text("今週のパンチャンガ", 46, fg, TextAlignment.Center, bold: true));
            // The last day is WeekStart plus Count minus 1, so seven days from the 1st show the
            // range as ending on the 7th. The end date omits the year, even when the week crosses
            // into a new year. With an empty Days list, end falls one day before WeekStart.
            var end = card.WeekStart.AddDays(card.Days.Count - 1);
            body.Children.Add(Text($"{card.WeekStart:yyyy年M月d日}〜{end:M月d日}", 30, muted, TextAlignment.Center,
                margin: new Thickness(0, 6, 0, 24)));

            var grid = new Grid();
            // There is one row per day, and the two columns split the width 1:2 between the date
            // with weekday and the nakshatra.
            for (int i = 0; i < card.Days.Count; i++) grid.RowDefinitions.Add(new RowDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });

            for (int i = 0; i < card.Days.Count; i++)
            {
                var day = card.Days[i];
                var dow = Text($"{day.Date:M/d}（{JapaneseDayOfWeek(day.Date)}）", 26, fg,
                    TextAlignment.Left, bold: false, margin: new Thickness(0, 6, 0, 6));
                Grid.SetRow(dow, i); Grid.SetColumn(dow, 0); grid.Children.Add(dow);

                var nak = Text(day.NakshatraLabel, 26, fg, TextAlignment.Left, bold: true,
                    margin: new Thickness(0, 6, 0, 6));
                Grid.SetRow(nak, i); Grid.SetColumn(nak, 1); grid.Children.Add(nak);

                // The divider shares the day's row and spans both columns with only a bottom edge,
                // so it sits under that row's text; the final row gets no divider.
                if (i < card.Days.Count - 1)
                {
                    var rule = new Border
                    {
                        BorderBrush = muted, BorderThickness = new Thickness(0, 0, 0, 1),
                        Opacity = 0.3,
                    };
                    Grid.SetRow(rule, i); Grid.SetColumnSpan(rule, 2); grid.Children.Add(rule);
                }
            }
            body.Children.Add(grid);
            return body;
        });
    }

    // --- 9惑星（ナヴァグラハ） ------------------------------------------
    public static FrameworkElement BuildNineGrahas(
        SnsNineGrahasCard card, SnsCardColorThemeKind theme, PractitionerProfile profile,
        double width, double height)
    {
        return BuildFrame(theme, profile, width, height, (fg, muted) =>
        {
            var body = new StackPanel { Width = DesignWidth, VerticalAlignment = VerticalAlignment.Center };
            body.Children.Add(Text("9惑星（ナヴァグラハ）の紹介", 46, fg, TextAlignment.Center, bold: true));
            body.Children.Add(Text(card.SubjectLabel, 28, muted, TextAlignment.Center,
                margin: new Thickness(0, 6, 0, 24)));

            // Same row pattern as the week card, with three columns at 1 : 1.6 : 2 for name, sign
            // and a smaller muted nakshatra; rows follow the order and count of card.Grahas.
            var grid = new Grid();
            for (int i = 0; i < card.Grahas.Count; i++) grid.RowDefinitions.Add(new RowDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.6, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });

            for (int i = 0; i < card.Grahas.Count; i++)
            {
                var row = card.Grahas[i];
                var name = Text(row.Name, 26, fg, TextAlignment.Left, bold: true,
                    margin: new Thickness(0, 5, 0, 5));
                Grid.SetRow(name, i); Grid.SetColumn(name, 0); grid.Children.Add(name);

                var sign = Text(row.RashiLabel, 26, fg, TextAlignment.Left,
                    margin: new Thickness(0, 5, 0, 5));
                Grid.SetRow(sign, i); Grid.SetColumn(sign, 1); grid.Children.Add(sign);

                var nak = Text(row.NakshatraLabel, 22, muted, TextAlignment.Left,
                    margin: new Thickness(0, 5, 0, 5));
                Grid.SetRow(nak, i); Grid.SetColumn(nak, 2); grid.Children.Add(nak);

                // Dividers go under every row except the last and span all three columns, at a
                // slightly lower opacity than on the week card.
                if (i < card.Grahas.Count - 1)
                {
                    var rule = new Border
                    {
                        BorderBrush = muted, BorderThickness = new Thickness(0, 0, 0, 1),
                        Opacity = 0.28,
                    };
                    Grid.SetRow(rule, i); Grid.SetColumnSpan(rule, 3); grid.Children.Add(rule);
                }
            }
            body.Children.Add(grid);
            return body;
        });
    }

    // --- 本月の主要ゴーチャラ語句 ---------------------------------------
    public static FrameworkElement BuildMonthGochara(
        SnsMonthGocharaCard card, SnsCardColorThemeKind theme, PractitionerProfile profile,
        double width, double height)
    {
        return BuildFrame(theme, profile, width, height, (fg, muted) =>
        {
            var body = new StackPanel { Width = DesignWidth, VerticalAlignment = VerticalAlignment.Center };
            body.Children.Add(Text($"{card.MonthStart:yyyy年M月}の主要ゴーチャラ", 42, fg, TextAlignment.Center, bold: true));
            body.Children.Add(Text(card.SubjectLabel, 26, muted, TextAlignment.Center,
                margin: new Thickness(0, 6, 0, 26)));

            // Each transit becomes one centred horizontal line: bold name, sign with house number,
            // then muted tendency text; these lines do not wrap.
            foreach (var row in card.Transits)
            {
                var line = new StackPanel { Orientation = Orientation.Horizontal,
                    HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 8, 0, 8) };
                line.Children.Add(Text(row.Name, 30, fg, TextAlignment.Left, bold: true,
                    margin: new Thickness(0, 0, 18, 0)));
                // HouseFromMoon is printed as given inside 第…室, with no range check here.
                line.Children.Add(Text($"{row.RashiLabel}（第{row.HouseFromMoon}室）", 28, fg, TextAlignment.Left,
                    margin: new Thickness(0, 0, 18, 0)));
                line.Children.Add(Text(row.Tendency, 24, muted, TextAlignment.Left));
                body.Children.Add(line);
            }

            // Fixed wrapped footnote under the list, explaining that houses are counted from the
            // natal Moon rashi.
            body.Children.Add(Text("室位は出生の月ラーシから見た位置です。個人の傾向は命式全体との重ね読みでご確認ください。",
                20, muted, TextAlignment.Center, wrap: true, margin: new Thickness(0, 26, 0, 0)));
            return body;
        });
    }

    // --- 枠組み・色 -------------------------------------------------------
    private static FrameworkElement BuildFrame(
        SnsCardColorThemeKind theme, PractitionerProfile profile, double width, double height,
        Func<Brush, Brush, FrameworkElement> buildContent)
    {
        var (bg, fg, muted) = ThemeColors(theme);
        // pad is 7% of width, so 75.6 for 1080. The content keeps only 0.4 of it at the bottom
        // (30.24), because the footer adds its own side and bottom padding.
        double pad = width * 0.07;

        var panel = new Grid { Width = width, Height = height, Background = bg };
        // The star row takes all height left over after the Auto footer row, so the footer keeps
        // its natural height and the content area absorbs the rest.
        panel.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
        panel.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

        // DownOnly means a body smaller than the area keeps its design size and is never enlarged;
        // a larger body shrinks uniformly, keeping its proportions.
        var contentViewbox = new Viewbox
        {
            Stretch = Stretch.Uniform,
            StretchDirection = StretchDirection.DownOnly,
            Margin = new Thickness(pad, pad, pad, pad * 0.4),
        };
        // The lambda runs only here, after the theme is resolved, so card bodies receive brushes
        // instead of choosing colours themselves.
        contentViewbox.Child = buildContent(fg, muted);
        Grid.SetRow(contentViewbox, 0);
        panel.Children.Add(contentViewbox);

        var footer = BuildFooter(profile, fg, muted, pad);
        Grid.SetRow(footer, 1);
        panel.Children.Add(footer);

        return panel;
    }

    /// <summary>
    /// Navy uses the default profile's accent hex as the background with white text, and Kinari
    /// uses a light warm background with dark text. Any other value, including an undefined one,
    /// falls back to a white background.
    /// </summary>
    private static (Brush bg, Brush fg, Brush muted) ThemeColors(SnsCardColorThemeKind theme) => theme switch
    {
        SnsCardColorThemeKind.Navy => (Brush(JyotishBranding.DefaultProfile.AccentColorHex), Brushes.White, Brush(185, 194, 208)),
        SnsCardColorThemeKind.Kinari => (Brush(243, 235, 221), Brush(31, 36, 48), Brush(124, 115, 99)),
        _ => (Brushes.White, Brush(31, 36, 48), Brush(107, 114, 128)),
    };

    private static SolidColorBrush Brush(byte r, byte g, byte b) => new(Color.FromRgb(r, g, b));

    /// <summary>
    /// ColorConverter parses strings such as "#RRGGBB"; a string it cannot parse throws, and the
    /// card is not built.
    /// </summary>
    private static SolidColorBrush Brush(string hex) =>
        new((Color)ColorConverter.ConvertFromString(hex));

    private static FrameworkElement BuildFooter(
        PractitionerProfile profile, Brush fg, Brush muted, double pad)
    {
        // The footer is a thin muted top rule at 40% opacity followed by one bold centred name
        // line, using the same pad as the frame.
        var footer = new StackPanel { Margin = new Thickness(pad, 0, pad, pad) };
        footer.Children.Add(new Border
        {
            BorderBrush = muted, BorderThickness = new Thickness(0, 1, 0, 0),
            Opacity = 0.4, Margin = new Thickness(0, 0, 0, 10),
        });
        // When PractitionerName is null, empty or whitespace, only Brand is shown; otherwise Brand
        // and the name are joined by a full-width space.
        var name = string.IsNullOrWhiteSpace(profile.PractitionerName)
            ? profile.Brand : $"{profile.Brand}　{profile.PractitionerName}";
        footer.Children.Add(Text(name, 22, fg, TextAlignment.Center, bold: true));
        return footer;
    }

    /// <summary>
    /// Font size is clamped to at least 10. Text stretches across its parent so that TextAlignment
    /// decides placement, and it does not wrap unless wrap is set.
    /// </summary>
    private static TextBlock Text(string text, double fontSize, Brush foreground, TextAlignment alignment,
        bool bold = false, bool wrap = false, Thickness? margin = null) =>
        new()
        {
            Text = text,
            FontSize = Math.Max(10, fontSize),
            Foreground = foreground,
            TextAlignment = alignment,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            FontWeight = bold ? FontWeights.Bold : FontWeights.Normal,
            TextWrapping = wrap ? TextWrapping.Wrap : TextWrapping.NoWrap,
            Margin = margin ?? new Thickness(0),
        };

    // 表示用・曜日の和名
    private static string JapaneseDayOfWeek(DateOnly date) => date.DayOfWeek switch
    {
        DayOfWeek.Sunday => "日",
        DayOfWeek.Monday => "月",
        DayOfWeek.Tuesday => "火",
        DayOfWeek.Wednesday => "水",
        DayOfWeek.Thursday => "木",
        DayOfWeek.Friday => "金",
        DayOfWeek.Saturday => "土",
        _ => "",
    };
}
