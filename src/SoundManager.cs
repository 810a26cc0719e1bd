/*
 * A persistent audio player with one looping BGM source and pools of 32 SE and 32 voice
 * AudioSources, all added to its own GameObject in Awake. Callers reach it through the static
 * Instance and pass clip indices into BGMCLIP, SECLIP and VoiceCLIP. Each Update copies the shared
 * volume settings onto every source, counts down each slot's frame timer and clears the per-clip
 * call counters, so the limit argument caps calls per clip within one frame. Start waits for
 * Common's app data, then sets BGM and SE/voice to full volume or silence.
 */
using UnityEngine;
using System.Collections;

public class SoundManager : MonoBehaviour
{
    //SE
    //BGM
    //Voice
    //About Difference of "se" and "voice" 
    //"se" can overlap each other ./ no overlap
    //"voice" too.
    //call se from "Start" method, it's a NG because "Start" method's order is random. if you wanna play a sound it is enable soon from begining. you should set the trigger from another method. (ex "Awake"

    protected static SoundManager instance;
    /// <summary>
    /// Pool sizes: when all 32 sources of a pool are playing, PlaySE returns null and PlayVoice
    /// does nothing.
    /// </summary>
    private const int SESRC_MAX = 32;
    private const int VOSRC_MAX = 32;
    /// <summary>
    /// Size of the per-clip call counters, which are indexed by clip index, so a played clip index
    /// must stay below this count.
    /// </summary>
    private const int SECLIP_MAX = 256;
    private const int VOCLIP_MAX = 256;
    //変数
    private AudioSource BGMsource;
    private AudioSource[] SEsources = new AudioSource[SESRC_MAX];
    /// <summary>
    /// Frames left for each SE slot. It is set to 300 on play and lowered by one per Update, so a
    /// slot counts as recent for 300 frames whatever the clip length.
    /// </summary>
    private int[] SEsourcesTimer = new int[SESRC_MAX];
    /// <summary>
    /// Clip index last started on each SE slot, or -1 after StopSE; it is only compared while the
    /// slot's timer is above zero.
    /// </summary>
    private int[] SEsourcesIndex = new int[SESRC_MAX];
    private AudioSource[] VoiceSources = new AudioSource[VOSRC_MAX];
    private int[] VoiceSourcesTimer = new int[VOSRC_MAX];
    private int[] VoiceSourcesIndex = new int[VOSRC_MAX];
    /// <summary>
    /// Number of PlaySE calls per clip index in the current frame. Update zeroes it, which makes
    /// the limit argument a per-frame cap.
    /// </summary>
    private int[] callSELimit = new int[SECLIP_MAX];
    private int[] callVoiceLimit = new int[SECLIP_MAX];
    public AudioClip[] BGMCLIP;
    public AudioClip[] SECLIP;
    public AudioClip[] VoiceCLIP;
    /// <summary>
    /// Shared settings that Update reads every frame; writing a field here changes all sources on
    /// the next Update.
    /// </summary>
    public SoundVolume volume = new SoundVolume();

    // BGMCLIP の添字
    public static class BGM
    {
        /// <summary>
        /// Indices into BGMCLIP; they must match the order of the assigned clips.
        /// </summary>
        public const int BGM098 = 6;	// マイページ
    }
    public enum BGMType
    {
        GOAL = 4,
        MAIN = 6,
    }
    // SECLIP の添字
    public static class SEType
    {
        /// <summary>
        /// Indices into SECLIP, passed as the index argument of PlaySE.
        /// </summary>
        public const int BOSS_FIRE = 42;
        public const int OPEN = 45;
        public const int MOGURA = 48;
        public const int JIBAKUN = 51;
    }

    /// <summary>
    /// Finds the scene's SoundManager on first use and caches it. If none exists, it logs an error
    /// and returns null, and the search runs again on the next access.
    /// </summary>
    public static SoundManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = (SoundManager)FindObjectOfType(typeof(SoundManager));
                if (instance == null)
                    Debug.LogError("SoundManager Instance Error");
            }
            return instance;
        }
    }

    void Awake()
    {
        // Both volumes start at zero so nothing is audible until Start has applied the user's
        // settings.
        volume.BGM = 0f;
        volume.SE = 0f;
        GameObject[] gobjs = GameObject.FindGameObjectsWithTag("SoundManager");
        // Another object already carries the tag, so this one is destroyed and the first stays the
        // only manager. Destroy is deferred, so the rest of Awake still runs on this object.
        if (gobjs.Length > 1)//すでに他のオブジェクトが存在している場合
        {
            //破棄する。
            Destroy(this.gameObject);
        }
        else
        {
            DontDestroyOnLoad(this.gameObject);//破棄しないようにする。
        }
        BGMsource = gameObject.AddComponent<AudioSource>();//BGM音源作成
        BGMsource.loop = true;
        for (int i = 0; i < SEsources.Length; i++)//SE音源作成
        {
            SEsources[i] = gameObject.AddComponent<AudioSource>();
        }
        for (int i = 0; i < VoiceSources.Length; i++)
        {
            VoiceSources[i] = gameObject.AddComponent<AudioSource>();
        }
        for (int i = 0; i < SESRC_MAX; i++)
        {
            SEsourcesTimer[i] = 0;
        }
        for (int i = 0; i < VOSRC_MAX; i++)
        {
            VoiceSourcesTimer[i] = 0;
        }
        for (int i = 0; i < SECLIP_MAX; i++)
        {
            callSELimit[i] = 0;
        }
        for (int i = 0; i < SECLIP_MAX; i++)
        {
            callVoiceLimit[i] = 0;
        }


    }

    /// <summary>
    /// Common が取得できるまで待機（Common が他スクリプトの Awake で初期化される想定）
    /// </summary>
    /// <returns></returns>
    IEnumerator Start()
    {
        // Polls once per frame until Common and its appData exist, since other scripts set them
        // up.
        while (Common.instance == null || Common.instance.appData == null)
        {
            yield return 0;
        }
        // ユーザー設定値の反映
        bool playBGM = Common.instance.appData.PlayBGM > 0 ? true : false;
        bool playSE = Common.instance.appData.PlaySE > 0 ? true : false;
        volume.BGM = playBGM ? 1f : 0f;
        // Voice follows the SE setting; any stored value above zero means full volume and anything
        // else means silence.
        volume.SE = volume.Voice = playSE ? 1f : 0f;
    }

    void Update()
    {
        BGMsource.mute = volume.Mute;
        foreach (AudioSource source in SEsources) source.mute = volume.Mute;
        foreach (AudioSource source in VoiceSources) source.mute = volume.Mute;

        BGMsource.volume = volume.BGM;
        foreach (AudioSource source in SEsources) source.volume = volume.SE;
        foreach (AudioSource source in VoiceSources) source.volume = volume.Voice;
        for (int i = 0; i < SESRC_MAX; i++)//SEも同時にカウントダウンするように
        {
            if (SEsourcesTimer[i] > 0)
                SEsourcesTimer[i]--;
        }
        for (int i = 0; i < VOSRC_MAX; i++)
        {
            if (VoiceSourcesTimer[i] > 0)
                VoiceSourcesTimer[i]--;
        }
        // Clearing the counters each frame lets the same clip be played again on the next frame.
        for (int i = 0; i < SECLIP_MAX; i++)
        {
            callSELimit[i] = 0;
        }
        for (int i = 0; i < VOCLIP_MAX; i++)
        {
            callVoiceLimit[i] = 0;
        }
    }

    //BGM関数
    public void PlayBGM(int index/*引数*/, bool loop = true)
    {
        if (0 > index || BGMCLIP.Length <= index)
            return;
        // Requesting the track already loaded leaves it playing without a restart. StopBGM clears
        // the clip so that the same index can start again.
        if (BGMsource.clip == BGMCLIP[index])
            return;//登録した音を選んでいるかチェックしています。

        BGMsource.Stop();
        BGMsource.clip = BGMCLIP[index];
        BGMsource.loop = loop;
        BGMsource.Play();
    }
    public void StopBGM()
    {
        BGMsource.Stop();
        BGMsource.clip = null;
    }


    //SE関数
    public AudioSource PlaySE(int index, bool loop = false, int limit = 1)
    {
        if (0 > index || SECLIP.Length <= index)
            return null;
        // The limit counts calls within the current frame; with the default of 1, a second call
        // for the same clip in the same frame is dropped.
        if (callSELimit[index] >= limit)
            return null;


        int Count = 0;
        int IdMin = -1;
        // Among slots whose timer is still running for this clip, keeps the one with the most
        // frames left (the latest started) and stops the others. Only that earlier copy then
        // sounds beside the new one. Example: slots 2 and 5 hold this clip with timers 100 and
        // 250; at slot 5 the timer of slot 2 is lower, so slot 2 is stopped and slot 5 is kept.
        // When the timers are equal, the later slot is stopped.
        for (int i = 0; i < SESRC_MAX; i++)//同じSEが複数回鳴らないように制限をかけている。
        {
            if (SEsourcesTimer[i] > 0 && SEsourcesIndex[i] == index)
            {
                Count++;

                if (Count >= 2)
                {
                    if (SEsourcesTimer[IdMin] < SEsourcesTimer[i])
                    {
                        // A playing source is stopped through StopSE, which also clears its timer
                        // and index; a silent one only needs its timer cleared.
                        if (SEsources[IdMin].isPlaying)
                        {
                            StopSE(SEsources[IdMin]);
                        }
                        else
                        {
                            SEsourcesTimer[IdMin] = 0;
                        }

                        IdMin = i;
                    }
                    else
                    {
                        if (SEsources[i].isPlaying)
                        {
                            StopSE(SEsources[i]);
                        }
                        else
                        {
                            SEsourcesTimer[i] = 0;
                        }
                    }
                }
                else
                {
                    IdMin = i;
                }
            }
        }



        // Takes the first source that is not playing. A looping SE keeps its source busy until
        // StopSE, and if all 32 are busy the call returns null.
        for (int i = 0; i < SESRC_MAX; i++)
        {
            AudioSource source = SEsources[i];
            if (!source.isPlaying)
            {
                source.clip = SECLIP[index];
                source.Play();
                callSELimit[index]++;
                SEsourcesTimer[i] = 300;//SE用タイマーの秒数。 * 0.0166秒がそのタイマーの時間になる。↑

                SEsourcesIndex[i] = index;
                source.loop = loop;
                // Callers can keep the returned source to stop a looping SE later with
                // StopSE(source).
                return source;

            }
        }
        return null;
    }
    //SE停止関数
    public void StopSE(AudioSource source = null)
    {
        // Unity's bool conversion is false both for null and for a destroyed source. When a source
        // is given, it is stopped only if it belongs to this pool; any other source is ignored.
        if (source)//GameObject指定時
        {
            for (int i = 0; i < SESRC_MAX; i++)
            {
                if (SEsources[i] == source)
                {
                    source.Stop();
                    source.clip = null;
                    SEsourcesTimer[i] = 0;
                    SEsourcesIndex[i] = -1;
                    break;
                }
            }
        }
        else//GameObject未指定時、全SE停止
        {
            // With no source given, every SE slot is stopped and reset.
            for (int i = 0; i < SESRC_MAX; i++)
            {
                if (SEsources[i] != null)
                {
                    SEsources[i].Stop();
                    SEsources[i].clip = null;
                    SEsourcesTimer[i] = 0;
                    SEsourcesIndex[i] = -1;
                }
            }
        }
    }

    //Voice関数
    public void PlayVoice(int index, int limit = 1)
    {
        // Follows the same rules as PlaySE: out-of-range indices and calls over the per-frame
        // limit are ignored. Nothing is returned, and voice sources are never set to loop.
        if (0 > index || VoiceCLIP.Length <= index)
            return;
        if (callVoiceLimit[index] >= limit)
            return;


        int Count = 0;
        int IdMin = -1;
        // Same pruning as in PlaySE: of the earlier voice slots still timed for this clip, only
        // the one with the most frames left is kept.
        for (int i = 0; i < VOSRC_MAX; i++)//同じVoiceが複数回鳴らないように制限をかけている。
        {
            if (VoiceSourcesTimer[i] > 0 && VoiceSourcesIndex[i] == index)
            {
                Count++;



                if (Count >= 2)
                {
                    if (VoiceSourcesTimer[IdMin] < VoiceSourcesTimer[i])
                    {
                        if (VoiceSources[IdMin].isPlaying)
                        {
                            StopVoice(VoiceSources[IdMin]);
                        }
                        else
                        {
                            VoiceSourcesTimer[IdMin] = 0;
                        }
                        IdMin = i;
                    }
                    else
                    {
                        if (VoiceSources[i].isPlaying)
                        {
                            StopVoice(VoiceSources[i]);
                        }
                        else
                        {
                            VoiceSourcesTimer[i] = 0;
                        }
                    }
                }
                else
                {
                    IdMin = i;
                }
            }
        }



        // If all 32 voice sources are playing, the voice is dropped without notice.
        for (int i = 0; i < VOSRC_MAX; i++)
        {
            AudioSource source = VoiceSources[i];
            if (!source.isPlaying)
            {
                source.clip = VoiceCLIP[index];
                source.Play();
                callVoiceLimit[index]++;
                VoiceSourcesTimer[i] = 300;//Voice用タイマーの秒数。 * 0.0166秒がそのタイマーの時間になる。↑

                VoiceSourcesIndex[i] = index;
                return;

            }
        }

    }
    //Voice停止関数
    public void StopVoice(AudioSource source = null)
    {
        // As in StopSE, a source outside the voice pool is ignored, and null stops every voice
        // source.
        if (source)//GameObject指定時
        {
            for (int i = 0; i < VOSRC_MAX; i++)
            {
                if (VoiceSources[i] == source)
                {
                    source.Stop();
                    source.clip = null;
                    VoiceSourcesTimer[i] = 0;
                    VoiceSourcesIndex[i] = -1;
                    break;
                }
            }
        }
        else//GameObject未指定時、全Voice停止
        {
            for (int i = 0; i < VOSRC_MAX; i++)
            {
                if (VoiceSources[i] != null)
                {
                    VoiceSources[i].Stop();
                    VoiceSources[i].clip = null;
                    VoiceSourcesTimer[i] = 0;
                    VoiceSourcesIndex[i] = -1;
                }
            }
        }
    }


    // 画面シーン遷移のSE
    public void PlaySE_TRANS()
    {
        // Fixed-index shortcuts with no arguments. They go through Instance rather than this
        // object and discard the returned source.
        SoundManager.Instance.PlaySE(0);
    }
    public void PlaySE_YES()
    {
        SoundManager.Instance.PlaySE(1);
    }
    public void PlaySE_NO()
    {
        SoundManager.Instance.PlaySE(2);
    }
    public void PlaySE_QUEST()
    {
        SoundManager.Instance.PlaySE(3);
    }
    public void PlaySE_GOOD()
    {
        SoundManager.Instance.PlaySE(4);
    }
    public void PlaySE_BAD()
    {
        SoundManager.Instance.PlaySE(5);
    }
    public void PlaySE_INC()
    {
        SoundManager.Instance.PlaySE(6);
    }
    public void PlaySE_DEC()
    {
        SoundManager.Instance.PlaySE(7);
    }
    public void PlaySE_LEVELUP()
    {
        SoundManager.Instance.PlaySE(8);
    }
    public void PlaySE_GETBP()
    {
        SoundManager.Instance.PlaySE(9);
    }
    public void PlaySE_USEITEM()
    {
        SoundManager.Instance.PlaySE(41);
    }

}
