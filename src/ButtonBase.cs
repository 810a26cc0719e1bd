/*
 * Attaches a configurable click action to a GameObject. The Add helpers reuse the object's
 * ButtonBase or add one, store the parameters in args under fixed keys, and OR a mode flag into
 * Type. Execute runs the handler of every flag that is set, in a fixed order. Targets are named by
 * slash-separated paths; the first segment is found with GameObject.Find and remembered in
 * rootCache, so a root that is later deactivated, which GameObject.Find does not return, can still
 * be resolved. The Function modes look up types and methods by name through reflection each time
 * the button is clicked.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Reflection;

/// <summary>
/// ボタンベース
/// ボタンを押した時に行う処理をComponentにして、ボタンのGameObjectに追加する。
/// スクリプトを挟むことで実装者は細かい処理についてスクリプトを書く必要がない。
/// </summary>
public class ButtonBase : MonoBehaviour
{
    /// <summary>
    /// ボタンの動作 OR演算で組み合わせ指定 
    /// </summary>
    public enum ButtonType {
        None = 0,
        /// <summary>
        /// シーン遷移
        /// </summary>
        ChangeScene = 1 << 0,
        /// <summary>
        /// トグル
        /// </summary>
        Toggle = 1 << 1,
        /// <summary>
        /// 指定GameObjectをOn/Off
        /// </summary>
        OnOff = 1 << 2,
        /// <summary>
        /// ウェブブラウザでURLを開く
        /// </summary>
        Web = 1 << 3,
        /// <summary>
        /// 指定GameObjectのComponentのFunction呼び出し
        /// </summary>
        Function = 1 << 4,
        /// <summary>
        /// 汎用処理の関数呼び出し(staticメソッド指定)
        /// </summary>
        FunctionStatic = 1 << 5
    }

    /// <summary>
    /// Bit flags: several modes can be set together on one button.
    /// </summary>
    private ButtonType type;
    
    /// <summary>
    /// ButtonType別の引数
    /// </summary>
    private Hashtable args = new Hashtable ();

    /// <summary>
    /// パス先頭で見つかったGameObjectを保持(非アクティブ化後も参照するため)
    /// </summary>
    private Hashtable rootCache = new Hashtable ();

    public ButtonType Type { get { return type; } set { type = value; } }
    public Hashtable Args { get { return args; } }
    
    /// <summary>
    /// ボタンベースをつける
    /// </summary>
    /// <param name="go">go.</param>
    public static ButtonBase Add (GameObject go, ButtonType type, Hashtable args)
    {
        // addButtonBase returns null for a null GameObject; nothing is stored in that case and
        // null is returned.
        ButtonBase ib = addButtonBase (go);
        if (ib) {
            // Each case matches exactly one flag, so a combined value matches no case and stores
            // nothing. Keys missing from args are stored as null, because the Hashtable indexer
            // returns null for an absent key.
            switch (type) {
            case ButtonType.ChangeScene:
                // Hashtable.Add throws ArgumentException if the key already exists, so giving the
                // same mode twice to one GameObject throws, in every helper.
                ib.Args.Add ("SceneName", args ["SceneName"]);
                ib.Type |= ButtonType.ChangeScene;
                break;
            case ButtonType.Toggle:
                ib.Args.Add ("ToggleTargetName", args ["ToggleTargetName"]);
                ib.Type |= ButtonType.Toggle;
                break;
            case ButtonType.OnOff:
                ib.Args.Add ("OnOffTargetName", args ["OnOffTargetName"]);
                ib.Args.Add ("On", args ["On"]);
                ib.Type |= ButtonType.OnOff;
                break;
            case ButtonType.Web:
                ib.Args.Add ("WebLink", args ["WebLink"]);
                ib.Type |= ButtonType.Web;
                break;
            case ButtonType.Function:
                ib.Args.Add ("FunctionTargetFullname", args ["FunctionTargetFullname"]);
                ib.Args.Add ("FunctionComponentType", args ["FunctionComponentType"]);
                ib.Args.Add ("FunctionName", args ["FunctionName"]);
                ib.Args.Add ("FunctionArgs", args ["FunctionArgs"]);
                ib.Type |= ButtonType.Function;
                break;
            case ButtonType.FunctionStatic:
                ib.Args.Add ("FunctionStaticTypename", args ["FunctionStaticTypename"]);
                ib.Args.Add ("FunctionStaticName", args ["FunctionStaticName"]);
                ib.Args.Add ("FunctionStaticArgs", args ["FunctionStaticArgs"]);
                ib.Type |= ButtonType.FunctionStatic;
                break;
            }
        }

        return ib;
    }

    /// <summary>
    /// シーン遷移ボタンにする
    /// </summary>
    /// <param name="go">go.</param>
    /// <param name="sceneName">Scene name.</param>
    public static ButtonBase AddButtonScene (GameObject go, string sceneName)
    {
        // go must not be null here: addButtonBase would return null, and b.Args is dereferenced
        // right after.
        ButtonBase b = addButtonBase (go);
        b.Args.Add ("SceneName", sceneName);
        b.Type |= ButtonType.ChangeScene;
        
        return b;
    }

    /// <summary>
    /// トグルで開閉するボタンにする
    /// </summary>
    /// <param name="go">go.</param>
    /// <param name="toggleTarget">開閉対象のGameObject</param>
    public static ButtonBase AddButtonToggle (GameObject go, string toggleTargetFullname)
    {
        ButtonBase b = addButtonBase (go);
        b.Args.Add ("ToggleTargetName", toggleTargetFullname);
        b.Type |= ButtonType.Toggle;

        return b;
    }

    /// <summary>
    /// 指定オブジェクトをActivate('On')に切り替えるボタンにする
    /// </summary>
    /// <param name="go">go.</param>
    /// <param name="onOffTargetFullname">ON/OFF対象のGameObject</param>
    /// <param name="on">もしstring型で指定して"false"であっても、強制的にboolに成り切る(大文字小文字無視)</param>
    public static ButtonBase AddButtonOnOff (GameObject go, string onOffTargetFullname, bool on)
    {
        ButtonBase b = addButtonBase (go);
        b.Args.Add ("OnOffTargetName", onOffTargetFullname);
        // Stored as a bool. executeOnOff reads it with Convert.ToBoolean, which also accepts
        // "true" or "false" strings in any case when they are supplied through Add.
        b.Args.Add ("On", on);
        b.Type |= ButtonType.OnOff;

        return b;
    }
    /// <summary>
    /// Webページを開くボタンにする
    /// </summary>
    /// <param name="go">go.</param>
    /// <param name="url">Webアドレス</param>
    public static ButtonBase AddButtonWeb (GameObject go, string url)
    {
        ButtonBase b = addButtonBase (go);
        b.Args.Add ("WebLink", url);
        b.Type |= ButtonType.Web;

        return b;
    }

    /// <summary>
    /// 指定GameObjectの対象Componentで指定Functionを呼び出すボタンにする
    /// </summary>
    /// <param name="go">go.</param>
    /// <param name="functionTargetFullname">Function target fullname.</param>
    /// <param name="functionComponentType">Function component type.</param>
    /// <param name="functionName">Function name.</param>
    /// <param name="args">Arguments.</param>
    public static ButtonBase AddButtonFunction(GameObject go, string functionTargetFullname, 
       string functionComponentType, string functionName, params UnityEngine.Object[] args)
    {
        ButtonBase b = addButtonBase (go);
        b.Args.Add ("FunctionTargetFullname", functionTargetFullname);
        b.Args.Add ("FunctionComponentType", functionComponentType);
        b.Args.Add ("FunctionName", functionName);
        // The params array is stored as given and is later passed to MethodInfo.Invoke as the
        // parameter list.
        b.Args.Add ("FunctionArgs", args);
        b.Type |= ButtonType.Function;

        return b;
    }

    /// <summary>
    /// 汎用処理関数を呼び出すボタンにする
    /// </summary>
    /// <param name="go">go.</param>
    /// <param name="functionStaticTypename">Function static typename.</param>
    /// <param name="functionStaticName">Function name.</param>
    /// <param name="args">Arguments.</param>
    public static ButtonBase AddButtonFunctionStatic(GameObject go, string functionStaticTypename,
        string functionStaticName, params UnityEngine.Object[] args)
    {
        ButtonBase b = addButtonBase (go);
        b.Args.Add ("FunctionStaticTypename", functionStaticTypename);
        b.Args.Add ("FunctionStaticName", functionStaticName);
        b.Args.Add ("FunctionStaticArgs", args);
        b.Type |= ButtonType.FunctionStatic;
        
        return b;
    }

    private static ButtonBase addButtonBase (GameObject go)
    {
        if (go) {
            ButtonBase b = go.GetComponent<ButtonBase> ();
            if (b == null) {
                b = go.AddComponent<ButtonBase> ();
            }
            return b;
        }
        return null;
    }

    /// <summary>
    /// 主処理
    /// 呼び出す処理はOR演算させることで、複合処理を行うことができる。
    /// </summary>
    public void Execute ()
    {
        // Handlers run in the order toggle, on/off, web, component function, static function, and
        // scene change last.
        if ((type & ButtonType.Toggle) != 0) {
            executeToggle ();
        }

        if ((type & ButtonType.OnOff) != 0) {
            executeOnOff ();
        }

        if ((type & ButtonType.Web) != 0) {
            executeWeb ();
        }

        if ((type & ButtonType.Function) != 0) {
            executeFunction ();
        }

        if ((type & ButtonType.FunctionStatic) != 0) {
            executeFunctionStatic ();
        }

        if ((type & ButtonType.ChangeScene) != 0) {
            executeScene ();
        }
    }

    /// <summary>
    /// シーン遷移
    /// </summary>
    void executeScene ()
    {
        Common.instance.sceneChanger.start (args ["SceneName"].ToString (), true);
    }

    /// <summary>
    /// 指定オブジェクトのご開閉トグル
    /// </summary>
    void executeToggle ()
    {
        GameObject go = findTarget(args ["ToggleTargetName"].ToString());
        if (go == null) {
            return;
        }
        // Flips the target's own active flag, whatever state it is in.
        go.SetActive (!go.activeSelf);
    }

    /// <summary>
    /// 指定オブジェクトを生か死のふたつにする
    /// </summary>
    void executeOnOff ()
    {
        GameObject go = findTarget(args ["OnOffTargetName"].ToString());
        if (go == null) {
            return;
        }
        go.SetActive (Convert.ToBoolean (args ["On"]));
    }

    /// <summary>
    /// ブラウザで開く
    /// </summary>
    void executeWeb ()
    {
        Application.OpenURL (args ["WebLink"].ToString ());
    }

    /// <summary>
    /// 指定オブジェクトのComponentのFunctionを呼び出す
    /// 指定GameObjectのCamponentは確定で存在している前提で実行する
    /// </summary>
    void executeFunction ()
    {
        GameObject go = findTarget(args ["FunctionTargetFullname"].ToString());
        if (go == null) {
            return;
        }
        
        // Type.GetType with a name that is not assembly-qualified searches only the calling
        // assembly and mscorlib.
        Type type = System.Type.GetType (args ["FunctionComponentType"].ToString ());
        Component cp = go.GetComponent (type);

        // GetMethod by name finds public methods only and throws AmbiguousMatchException if the
        // name is overloaded.
        MethodInfo method = type.GetMethod (args ["FunctionName"].ToString ());
        // The stored array must match the method's parameter count and types, or Invoke throws.
        method.Invoke (Convert.ChangeType (cp, type), (UnityEngine.Object[])args ["FunctionArgs"]);
    }

    /// <summary>
    /// 汎用処理・Functionを呼び出す
    /// </summary>
    void executeFunctionStatic ()
    {
        Type type = System.Type.GetType (args ["FunctionStaticTypename"].ToString ());
        MethodInfo method = type.GetMethod (args ["FunctionStaticName"].ToString ());
        // A null target makes Invoke call a static method.
        method.Invoke (null, (UnityEngine.Object[])args ["FunctionStaticArgs"]);
    }

    private GameObject findTarget(string fullName) {
        // For example, "Root/Panel/Button" splits into three segments; an empty path gives one
        // empty segment.
        string[] frags = fullName.Split (new string[] {"/"}, StringSplitOptions.None);
        if (frags.Length <= 0) {
            return null;
        }
        // A root that is found refreshes the cache; a root that is not found falls back to the
        // last cached object for that name.
        GameObject go = GameObject.Find (frags [0]);
        if (go == null) {
            go = rootCache [frags [0]] as GameObject;
        } else {
            rootCache [frags [0]] = go;
        }
        if (go == null) {
            return go;
        }
        Transform t = go.transform;
        // Each later segment must be a direct child of the previous transform; the first one
        // missing returns null.
        for (int i = 1; i < frags.Length; i++) {
            t = t.FindChild (frags [i]);
            if (t == null) {
                return null;
            }
        }
        return t.gameObject;
    }
}
