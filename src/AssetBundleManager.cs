/*
 * Keeps a process-wide list of loaded asset bundles tagged by id, and passes download requests to
 * the network manager. Download queues a request and returns a connect id; callers poll IsLoading
 * and then read the outcome with PopResultCode. Bundles are registered through AddAssetBundle, and
 * every lookup scans the list in insertion order, acting on the first entry whose id matches.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class AssetBundleManager {

	public enum AssetBundleID {
		BP
	}

	public class AssetBundleData {
		public AssetBundleID	id;
		public AssetBundle		assetBundle;
	}
	
	
	private static AssetBundleManager _instance;
	/// <summary>
	/// AddAssetBundle does not check for an existing id, so the list can hold duplicates and
	/// lookups see the earliest one.
	/// </summary>
	private List<AssetBundleData> _assetBundleList;	
	
	private AssetBundleManager(){
		_assetBundleList = new List<AssetBundleData>();
		
	}
	
	public static AssetBundleManager Instance {
		get
		{
			if(_instance==null){
				_instance = new AssetBundleManager();
			}
			return _instance;
		}
	}
	
	public bool IsLoading
	{
		get{
			return NetManager.Instance.IsExecute;
		}
	}
	
	public GameAPIResult.ResultCode PopResultCode(int connectID)
	{
		return NetManager.Instance.PopResultCode(connectID);
	}
	
	// asset bundle の download 開始
	public int Download(AssetBundleID id, int version, string url)
	{
		var ht = new Hashtable(){
			{"id", id},
			{"version", version},
			{"url", url}
		};
		
		return NetManager.Instance.AddRequest(NetManager.Connector.Type.AssetBundle, ht);
	}
	
	
	// asset bundle 追加
	public void AddAssetBundle(AssetBundleID id, AssetBundle assetBundle)
	{
		AssetBundleData data = new AssetBundleData();
		data.id = id;
		data.assetBundle = assetBundle;
		_assetBundleList.Add(data);
	}
	
	// asset bundle 取得
	public UnityEngine.Object LoadAsset(AssetBundleID id, string assetName)
	{
		for(int i=0; i< _assetBundleList.Count; i++){
			if(_assetBundleList[i].id == id){
				return _assetBundleList[i].assetBundle.Load(assetName);
			}
		}
		
		return null;
	}
	
	// asset bundle からスプライト取得
	public Sprite LoadAssetSprite(AssetBundleID id, string assetName)
	{
		for(int i=0; i< _assetBundleList.Count; i++){
			if(_assetBundleList[i].id == id){
		
				// LoadAll loads every object in the bundle. The first object whose name matches
				// and whose runtime type is exactly Sprite is returned, so subclasses do not
				// match. If that bundle has no such sprite, the outer loop moves on to later
				// bundles with the same id.
				UnityEngine.Object[] objs = _assetBundleList[i].assetBundle.LoadAll();	
				for(int j=0; j< objs.Length; j++){
					
					if(objs[j].name == assetName && objs[j].GetType() == typeof(Sprite)){
						return (Sprite)objs[j];
					}
					
				}
			}
		}
		
		return null;
				
	}
	
	// asset bundle 削除
	public void UnloadAsset(AssetBundleID id)
	{
		for(int i=0; i< _assetBundleList.Count; i++){
			if(_assetBundleList[i].id == id){
				// Unload(false) frees the bundle but keeps objects already loaded from it. The
				// break stops the loop right after RemoveAt, so only the first matching entry
				// goes.
				_assetBundleList[i].assetBundle.Unload(false);
				_assetBundleList.RemoveAt(i);
				break;
			}
		}
	}
	
}
