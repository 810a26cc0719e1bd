/*
 * Builds result-share and invite messages and opens them as LINE or Twitter share links through
 * Application.OpenURL. Each public Send method picks a message, and the Twitter variants pass mode
 * 1 to add a hashtag. The invite code is appended only while HasInviteCode holds and master data
 * is not in examination mode.
 */
using UnityEngine;

public class SendSNSMessage : MonoBehaviour
{
    public bool HasInviteCode()
    {
        var result = true;
        if (string.IsNullOrEmpty(Common.userData.InviteCode))
        {
            result = false;
        }
        else
        {
            // The code expires five days after its stored generation time, compared in UTC;
            // DateTime.Parse throws if that string is not a readable date.
            var dt = System.DateTime.Parse(Common.userData.InviteCodeGeneratedAt).ToUniversalTime();
            dt = dt.Add(System.TimeSpan.FromDays(5));
            if(System.DateTime.UtcNow.CompareTo(dt) >= 0)
            {
                result = false;
            }
        }

        return result;
    }

    private string GetMessageResultShare(int mode = 0)
    {
        var msg = Common.gameConfig.StageName + "を、ウチュー人の侵略から防衛成功!　みんなも一緒にニホンの心を守って!";
        if (HasInviteCode() && !Common.masterData.IsExamination)
        {
            msg += "　今なら招待コード「" + Common.userData.InviteCode + "」でアイテムGET!!";
        }
        msg += "　http://puzzle-game.example";
        // Bit 0 of mode appends the hashtag; the default 0 leaves it off.
        if((mode & 1) != 0) msg += "　#おばおけ";

        return msg;
    }

    private string GetMessageInvite(int mode = 0)
    {
        var msg = "思わずハマる新感覚パズル【おばけおけばOK！】が登場！　ゲーム初心者から上級者までオススメ！";
        if (HasInviteCode() && !Common.masterData.IsExamination)
        {
            msg += "　招待コード「" + Common.userData.InviteCode + "」を入力すると課金アイテムが5個ももらえるよ♪";
        }
        msg += "  https://member.puzzle-game.example";
        if ((mode & 1) != 0) msg += "　#おばおけ";

        return msg;
    }

    public void SendLine()
    {
        SendLineMessage(GetMessageResultShare());
    }

    public void SendLineInvite()
    {
        SendLineMessage(GetMessageInvite());
    }

    public void SendLineTutorial()
    {
        SendLineMessage(Localization.Get("PostTutorialAccomplish"));
    }

    static void SendLineMessage(string msg)
    {
        var url = string.Join("", new string[]{
			"http://line.me/R/msg/text/?",
			WWW.EscapeURL(msg)
		});
        Application.OpenURL(url);
    }

    public void SendTwitter()
    {
        SendTwitterMessage(GetMessageResultShare(1));
    }

    public void SendTwitterInvite()
    {
        SendTwitterMessage(GetMessageInvite(1));
    }

    public void SendTwitterTutorial()
    {
        SendTwitterMessage(Localization.Get("PostTutorialAccomplish"));
    }

    static void SendTwitterMessage(string msg)
    {
        var url = string.Join("", new string[]{
			"http://twitter.com/intent/tweet?text=",
			WWW.EscapeURL(msg)
		});
        Application.OpenURL(url);
    }
}
