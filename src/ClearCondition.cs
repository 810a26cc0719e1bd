using System;
using UnityEngine;


public class ClearCondition {

    /// <summary>
    /// Values other than 0 are distinct powers of two, so they can be combined as bit flags. Meisan
    /// is 0 and cannot be tested as a flag.
    /// </summary>
    public enum Type :int {
        Meisan = 0, // 名（名セリフ）
        Turn   = 1, // ターン
        Time   = 2, // 時間
        Score  = 4, // スコア
        Ice	   = 8, // 雪
        Bp	   = 16,// アイテム
        None   = -1,// 条件なし
    }
    
}
