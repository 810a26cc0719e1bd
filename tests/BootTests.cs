using System.Text.RegularExpressions;
using Xunit;

public class BootTests
{
	// J01: the first launch creates the account and loads the data; the next launch reuses it.
	[Fact]
	public void FirstLaunchCreatesTheAccountAndTheNextOneReusesIt()
	{
		using (HostProcess app = new HostProcess())
		{
			string first = app.Run("wait 3", "screen");
			Assert.Contains("Version \"Version 2.01\"", first);
			Assert.Contains("DeviceChangeButton", first);
			Assert.Contains("GameStartButton", first);
			string uuid = app.SavedUuid();
			Assert.NotNull(app.Server.GetUser(uuid));

			string second = app.Run("wait 3", "screen");
			Assert.Contains("Exist User Data", second);
			Assert.Contains("GameStartButton", second);
			Assert.DoesNotContain("DeviceChangeButton", second);
			Assert.Equal(uuid, app.SavedUuid());
		}
	}

	// J01, J03: a request that fails shows the network message, then the retry dialog, and OK sends it again.
	[Fact]
	public void AFailedRequestShowsTheRetryDialogAndOkRetries()
	{
		using (HostProcess app = new HostProcess())
		{
			string deadServer = app.Server.Url;
			app.Server.Stop();
			string output = app.RunAt(deadServer, "wait 1", "screen", "tap Button_OK", "wait 1", "screen", "tap Button_OK", "wait 1", "screen");
			// one dialog on each screen: the network message, the retry dialog, and the network message of the failed retry
			Assert.Equal(2, Regex.Matches(output, "サーバとの接続に失敗しました。").Count);
			Assert.Single(Regex.Matches(output, "ゲームデータの取得に失敗しました。"));
			Assert.DoesNotContain("GameStartButton", output);
		}
	}

	// J03: a request the server never answers times out and shows the timeout message.
	[Fact]
	public void ARequestWithNoAnswerShowsTheTimeoutMessage()
	{
		System.Net.Sockets.TcpListener silent = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		silent.Start();
		using (HostProcess app = new HostProcess())
		{
			string output = app.RunAt("http://127.0.0.1:" + ((System.Net.IPEndPoint)silent.LocalEndpoint).Port, "wait 12", "screen");
			Assert.Contains("通信がタイムアウトしました。", output);
		}
		silent.Stop();
	}

	// J07: on the first launch Game Start plays the opening movie and starts tutorial stage 0, which spends a heart.
	[Fact]
	public void GameStartOnTheFirstLaunchStartsTutorialStageZero()
	{
		using (HostProcess app = new HostProcess())
		{
			string newUser = System.IO.File.ReadAllText(System.IO.Path.Combine(System.AppContext.BaseDirectory, "data", "new_user.json"));
			int life = (int)System.Text.Json.Nodes.JsonNode.Parse(newUser)["Life"];
			string output = app.Run("wait 3", "tap GameStartButton", "wait 2", "screen");
			Assert.Equal(life - 1, app.Server.GetUser(app.SavedUuid()).Int("Life"));
			Assert.Contains("HUD_StageScore", output);
			Assert.Contains("PlayFullScreenMovie: cult_op.mp4", output);
		}
	}
}
