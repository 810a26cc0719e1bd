/*
 * Tracks which tutorials are finished as a list of scene, key and cleared entries built in
 * Initialize. Every lookup matches on both scene and key, so the same key can appear under
 * different scenes. Initialize must run before any other method, because Conditions starts as
 * null.
 */
using System.Collections.Generic;
using System.Linq;

public class Tutorial {

    public enum SceneId {
        MyPage,
        StageSelect,
        Game,
    };

    [System.Serializable]
    public class Condition {
        public SceneId SceneId = Tutorial.SceneId.MyPage;
        public string Key;
        public bool IsClear = false;

        public Condition() { }
        public Condition(SceneId sceneId, string key, bool isClear) {
            SceneId = sceneId;
            Key = key;
            IsClear = isClear;
        }
    };

    /// <summary>各画面のチュートリアル終了状態一覧</summary>
    public List<Condition> Conditions = null;

    /// <summary>初期化</summary>
    public void Initialize() {
        // Every entry starts uncleared, so calling Initialize again replaces the list and resets
        // all progress.
        this.Conditions = new List<Condition>(){
            /// MyPage
            new Condition(SceneId.StageSelect, "test", false),
            new Condition(SceneId.StageSelect, "stage2", false),
            new Condition(SceneId.StageSelect, "stage3", false),
            
            /// StageSelect
            new Condition(SceneId.Game, "stage1", false),
            new Condition(SceneId.Game, "stage2", false),
            new Condition(SceneId.Game, "stage3", false),
            new Condition(SceneId.Game, "stage5", false),
            new Condition(SceneId.Game, "stage7", false),
            new Condition(SceneId.Game, "stage9", false),
            new Condition(SceneId.Game, "stage13", false),
            new Condition(SceneId.Game, "stage19", false),
            new Condition(SceneId.Game, "stage27", false),
            new Condition(SceneId.Game, "stage30", false),
            new Condition(SceneId.Game, "stage41", false),
            new Condition(SceneId.Game, "stage43", false),
            new Condition(SceneId.Game, "stage46", false),
            new Condition(SceneId.Game, "stage51", false),
            new Condition(SceneId.Game, "stage58", false),
            new Condition(SceneId.Game, "stage65", false),
            new Condition(SceneId.Game, "stage75", false),
            new Condition(SceneId.Game, "stage85", false),
            new Condition(SceneId.Game, "stage121", false),
            new Condition(SceneId.Game, "stage152", false),

            /// ステージ３ドロップ
            new Condition(SceneId.Game, "stage3_drop", false),

            /// Game
            new Condition(SceneId.MyPage, "formation", false),
            new Condition(SceneId.MyPage, "username", false),
        };
    }

    /// <summary>指定のシーンのチュートリアルがあるかどうか</summary>
    public bool IsExistKey(SceneId sceneId, string key) {
        // Returns false for an unknown pair instead of throwing, so it can be checked before
        // calling SetClear or IsClear.
        return this.Conditions.Any(c => c.SceneId == sceneId && c.Key == key);
    }

    /// <summary>チュートリアル終了状態をtrueにする</summary>
    public void SetClear(SceneId sceneId, string key) {
        // First throws InvalidOperationException when no entry matches the scene and key.
        Condition condition = this.Conditions.First(c => c.SceneId == sceneId && c.Key == key);
        condition.IsClear = true;
    }

    /// <summary>チュートリアルが終わっているかどうか</summary>
    public bool IsClear(SceneId sceneId, string key) {
        // Uses the same lookup as SetClear, so an unknown pair throws here as well.
        Condition condition = this.Conditions.First(c => c.SceneId == sceneId && c.Key == key);
        return condition.IsClear;
    }

    /// <summary>各画面のチュートリアルがすべて終わっているかどうか</summary>
    public bool IsClearScene(SceneId sceneId) {
        // True when no entry of the scene is still uncleared, so a scene with no entries counts as
        // cleared. For example, MyPage is cleared once both formation and username are.
        return false == this.Conditions.Any(c => c.SceneId == sceneId && c.IsClear == false);
    }

    /// <summary>すべての場面のチュートリアルが終わっているかどうか</summary>
    public bool IsAllClear() {
        // Likewise true only when every entry in the list is cleared.
        return false == this.Conditions.Any(c => c.IsClear == false);
    }
}
