/*
 * Collects mission progress during a stage as Mission records keyed by type and value, then turns
 * them into one string for the server. UpdateMission merges repeated reports into a single record,
 * Format serializes the list, and Clear empties it along with the last sent text.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class StageBingo : SingletonMonoBehaviour<StageBingo>
{
    public class Mission
    {
        public MissionType Type;
        public int Count;
        public int Value;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Mission(MissionType type, int count, int value)
        {
            this.Type = type;
            this.Count = count;
            this.Value = value;
        }

        /// <summary>
        /// Serverに送信する用のフォーマットを生成する用
        /// </summary>
        public override string ToString()
        {
            // For example, EVO_CHAIN with count 5 and value 0 becomes "3,5,0", because the enum's
            // numeric value is written rather than its name.
            return (int)Type + "," + Count.ToString() + "," + Value.ToString();
        }
    }

    public enum MissionType
    {
        EVO_COUNT = 2,      // 進化回数
        EVO_CHAIN = 3,      // 進化チェイン数
        EVO_COMBO = 4,      // 進化コンボ数

        FEVER = 10,         // 発動数
        SCORE = 11,         // レベルスコア
        JIBAKUN = 12,       // じばくん倒す数

        BONUS_TILE = 17,   // ボーナスタイル制覇
        ICE_TILE = 18,     // 冷凍タイル制覇

        PRISON_TILE = 20,     // 牢獄タイル制覇
        TREASURE_TILE = 21,   // 宝箱タイル制覇

		EVENT_EVO_COUNT = 27, // 期間限定ミッション
        EVENT_ICE_TILE = 31,
    }

    #region DATA

    string sendText = string.Empty;
    IList<Mission> missionList;

    #endregion

    #region UTILITY

    protected override void Awake()
    {
        this.sendText = string.Empty;
        this.missionList = new List<Mission>();
    }

    public void Clear()
    {
        this.sendText = string.Empty;
        this.missionList.Clear();
    }

    /// <summary>
    /// Serverに送る用の文字列変換
    /// </summary>
    public string Format()
    {
        this.sendText = string.Empty;
        var str = string.Empty;
        foreach (var mission in this.missionList)
        {
            // Every record ends with ";", so two missions give "3,5,0;11,1,2;" and an empty list
            // gives an empty string.
            str += mission.ToString() + ";";
        }
        this.sendText = str;
        return this.sendText;
    }

    /// <summary>
    /// ミッション更新
    /// </summary>
    /// <param name="type">MissionType</param>
    /// <param name="count">USとして記録されている数値に加算する数値</param>
    /// <param name="value">条件判定用の値</param>
    public void UpdateMission(StageBingo.MissionType type, int count, int value = 0)
    {
        // A record matches only when both type and value are equal, so the same type with a
        // different value gets its own entry. On a match the counts are summed, so two reports of
        // 1 yield Count 2.
        var targetList = this.missionList.Where(n => (n.Type == type && n.Value == value));
        if (targetList.Count() > 0)
        {
            var mission = targetList.First();
            mission.Count += count;
        }
        else
        {
            var mission = new Mission(type, count, value);
            this.missionList.Add(mission);
        }
    }

    #endregion
}
