/*
 * Stand-in for the local model server (no model weights can be had here): on 127.0.0.1:PORT,
 * POST /api/chat answers with the last user message, GET / with 200.
 */
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace FortuneKit.Stubs.LocalModel;

public static class LocalModelStub
{
    public static async Task Main(string[] args)
    {
        using var listener = Start(int.Parse(args[0]));
        await Task.Delay(Timeout.Infinite);
    }

    public static HttpListener Start(int port)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        _ = Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                var context = await listener.GetContextAsync();
                var reply = "local model stand-in";

                if (context.Request is { HttpMethod: "POST", Url.AbsolutePath: "/api/chat" })
                {
                    var messages = JsonNode.Parse(context.Request.InputStream)!["messages"]!.AsArray();
                    var question = (string?)messages.Last(message => (string?)message!["role"] == "user")!["content"];
                    // The reply is just the last user message, and the model name and other
                    // request fields are ignored; the Ollama server instead generates the
                    // assistant content with the named model.
                    reply = JsonSerializer.Serialize(new { message = new { role = "assistant", content = question }, done = true });
                }

                context.Response.Close(Encoding.UTF8.GetBytes(reply), false);
            }
        });
        return listener;
    }
}
