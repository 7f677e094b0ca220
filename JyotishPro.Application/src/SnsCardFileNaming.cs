/*
 * Builds a PNG file name for a social card from its template, date, size and colour theme, mapping
 * each choice to a fixed lowercase token.
 */
namespace JyotishPro.Application.Operations;

/// <summary>SNSカード画像の保存ファイル名。</summary>
public static class SnsCardFileNaming
{
    /// <summary>ファイル名: sns_{種別}_YYYYMMDD_{サイズ}_{カラー}.png</summary>
    public static string BuildFileName(
        SnsCardTemplateKind template,
        DateOnly date,
        SnsCardSizeKind size,
        SnsCardColorThemeKind colorTheme,
        bool week = false)
    {
        // Any template other than the two named ones becomes a panchanga token, and week has an
        // effect only in that case.
        var kind = template switch
        {
            SnsCardTemplateKind.NineGrahas => "nine-grahas",
            SnsCardTemplateKind.MonthGochara => "month-gochara",
            _ => week ? "week-panchanga" : "today-panchanga",
        };
        // Every size except Portrait falls back to "square", and every theme except Navy and
        // Kinari falls back to "white".
        var sizeToken = size == SnsCardSizeKind.Portrait ? "portrait" : "square";
        var colorToken = colorTheme switch
        {
            SnsCardColorThemeKind.Navy => "navy",
            SnsCardColorThemeKind.Kinari => "kinari",
            _ => "white",
        };

        return $"sns_{kind}_{date:yyyyMMdd}_{sizeToken}_{colorToken}.png";
    }
}
