/*
 * Gives each subclass a lazily found static instance: the first read of Instance searches the
 * scene and logs an error if none is found. On Awake, any component that is not that instance
 * destroys itself, so one survives per type.
 */
using UnityEngine;

// 継承クラスをシングルトンにするためのクラス
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{   
    // インスタンス
    private static T instance;

    // インスタンス取得用プロパティ
    public static T Instance
    {
        get
        {
            // シーン上からアタッチされているインスタンスを探す
            if (instance == null)
            {
                instance = (T) FindObjectOfType(typeof(T));
                if (instance == null)
                {
                    // アタッチされていない場合は、
                    // エラーログを出力する
                    Debug.LogError(typeof(T) +  "is nothing");
                }
            }
            return instance;
        }
    }

    protected virtual void Awake()
    {
        CheckInstance();
    }
    
    protected bool CheckInstance()
    {
        if (this == Instance)
        {
            return true;
        }

        // Destroys only this component, not its GameObject.
        Destroy(this);
        return false;
    }
}
