using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json.Nodes;

/// <summary>
/// Another player's phone (or this one's before the app starts): a request posted to the server
/// stand-in as GameAPI posts it; args are name, value pairs. Returns the answer.
/// </summary>
public static class AnotherPhone
{
	public static JsonObject Post(GameServer.Server server, string uuid, string api, params string[] args)
	{
		Dictionary<string, string> form = new Dictionary<string, string> { ["api"] = api, ["uuid"] = uuid };
		for (int i = 0; i < args.Length; i += 2) form[args[i]] = args[i + 1];
		using (HttpClient http = new HttpClient())
		{
			string text = http.PostAsync(server.Url + "/i.php", new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
			return (JsonObject)JsonNode.Parse(text);
		}
	}
}
