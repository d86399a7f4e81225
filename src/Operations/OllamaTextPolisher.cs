/*
 * Polishes a reading text on the local model, or by rules when it can't be reached.
 */
using System.Text.RegularExpressions;

namespace FortuneKit.Application.Operations;

public sealed class OllamaTextPolisher(OllamaChatClient client) : ILocalTextPolisher
{
    /// <summary>
    /// Rules run in this order on the running result; the first folds spaces, tabs and full-width
    /// spaces into one ASCII space, so later patterns need only look for one optional space.
    /// </summary>
    private static readonly (string Pattern, string Replacement, string Note)[] Rules =
    [
        (@"[ \t　]+", " ", "続いた空白を一つにしました。"),
        (@" ?\r?\n ?", "\n", "行末の空白と改行を整えました。"),
        (@"\n{3,}", "\n\n", "続いた空行を一行にしました。"),
        (@" ?([、。！？]) ?", "$1", "句読点の前後の空白を除きました。"),
        (@"([、。])\1+", "$1", "重なった句読点を一つにしました。"),
    ];

    public async Task<LocalTextPolishResultDto> PolishAsync(string text, CancellationToken cancellationToken = default)
    {
        var polished = await client.ChatAsync(
            [new("system", "鑑定文の誤字、句読点、改行を整え、本文だけを返してください。"), new("user", text)],
            cancellationToken);

        if (polished is not null)
        {
            // A model reply is returned trimmed, skipping the rules.
            return new LocalTextPolishResultDto(polished.Trim(), true, "local-model", ["ローカルAIで整えました。"]);
        }

        var notes = new List<string>();

        foreach (var (pattern, replacement, note) in Rules)
        {
            var tidied = Regex.Replace(text, pattern, replacement);

            // Only a rule that changed the text adds its note: "a。。 b" gets the
            // punctuation-spacing and doubled-punctuation notes.
            if (tidied != text)
            {
                notes.Add(note);
                text = tidied;
            }
        }

        return new LocalTextPolishResultDto(text.Trim(), false, "rules", notes);
    }
}
