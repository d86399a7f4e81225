/*
 * The local-model jobs through the stand-in and with the model unreachable.
 */
using System.Net;
using System.Net.Sockets;
using FortuneKit.Application.Operations;
using FortuneKit.Stubs.LocalModel;

namespace FortuneKit.Tests;

public sealed class LocalModelTests
{
    private static readonly string Url = LocalModelStub.Start(FreePort()).Prefixes.First();
    private readonly OllamaChatClient _model = new(Url, "m");
    /// <summary>
    /// This port was free and is released again, so nothing listens there and each call fails like
    /// an unreachable model.
    /// </summary>
    private readonly OllamaChatClient _closed = new($"http://127.0.0.1:{FreePort()}", "m");

    private static int FreePort()
    {
        // Port 0 lets the operating system choose a free port, and disposing the listener frees it
        // again.
        using var socket = new TcpListener(IPAddress.Loopback, 0);
        socket.Start();
        return ((IPEndPoint)socket.LocalEndpoint).Port;
    }

    [Fact]
    public async Task ChatAndPolishUseTheModelOrSayAndTidyWithoutIt()
    {
        var request = new AiChatRequest("You read fortunes.", [new("user", "hi")], "My luck?");
        Assert.Equal(new("My luck?", true), await new AskAiAssistantUseCase(new OllamaAiChat(_model)).ExecuteAsync(request));
        // When the model cannot be reached, UsedAi is false and no exception is thrown.
        Assert.False((await new AskAiAssistantUseCase(new OllamaAiChat(_closed)).ExecuteAsync(request)).UsedAi);

        // The text has a double space, a space before repeated full-width stops, CRLF endings and
        // three line breaks in a row.
        var text = "Today  is good 。。\r\n\r\n\r\nNext";
        Assert.True((await new PolishReadingTextUseCase(new OllamaTextPolisher(_model)).ExecuteAsync(text)).UsedLocalModel);
        var tidied = await new PolishReadingTextUseCase(new OllamaTextPolisher(_closed)).ExecuteAsync(text);
        // Without the model, the tidy pass should make 5 notes and reduce the text to single
        // spaces, one stop, LF endings and at most one blank line.
        Assert.Equal(("Today is good。\n\nNext", false, 5), (tidied.Text, tidied.UsedLocalModel, tidied.Notes.Count));
    }

    [Fact]
    public async Task PostKeepsWithinMaxLengthWithoutForbiddenTerms()
    {
        // The post has a limit of 40 characters, hashtags given with and without '#', and
        // forbidden terms "luck" and "".
        var request = new SocialPostRequest("Star", "The solstice turns the luck of the year.", "x", 40, ["fortune", "#solstice"], ["luck", ""]);
        foreach (var model in new[] { _model, _closed })
        {
            var post = await new GenerateSocialPostUseCase(new OllamaSocialPostGenerator(model)).ExecuteAsync(request);
            Assert.Equal((model == _model, 2), (post.UsedLocalModel, post.Notes.Count));
            Assert.True(post.PostText.Length <= 40 && !post.PostText.Contains("luck"), post.PostText);
            // The fallback shortens the body with "…" and adds each hashtag once with a single
            // '#'.
            Assert.True(model == _model || post.PostText.EndsWith("…\n#fortune #solstice"));
        }
    }
}
