/*
 * A fixed list of PDF report themes that callers show by DisplayName and select by Id.
 */
namespace FortuneKit.Application.Operations;

// PDF報告書のデザインテーマ一覧。Normalize は未知の id を既定テーマに置き換える。
public sealed record ReportDesignThemeInfo(string Id, string DisplayName);

public static class ReportDesignThemeCatalog
{
    public const string DefaultId = "washi-classic";

    public static IReadOnlyList<ReportDesignThemeInfo> All { get; } =
    [
        new ReportDesignThemeInfo("washi-classic", "和風クラシック（紺×金）"),
        new ReportDesignThemeInfo("sumi-mono", "墨・モノトーン（黒×グレー）"),
        new ReportDesignThemeInfo("enji-elegant", "エレガント臙脂×金"),
        new ReportDesignThemeInfo("ai-silver", "藍×銀（涼やか・和モダン）"),
    ];

    /// <summary>
    /// A match returns the caller's own string, so "SUMI-MONO" comes back unchanged rather than as
    /// "sumi-mono". Null also falls to the default.
    /// </summary>
    public static string Normalize(string id)
        => All.Any(t => string.Equals(t.Id, id, StringComparison.OrdinalIgnoreCase))
            ? id
            : DefaultId;
}
