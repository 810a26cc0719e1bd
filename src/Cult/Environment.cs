/*
 * Static configuration for the app: version, timing limits, reference screen size, cipher key and
 * IV strings, device info and server host. SERVER_API_URL is rebuilt from the mutable host on
 * every read, so SetReviewMode(true) redirects all later requests and also sets ConnectServer.
 * Passing false changes nothing.
 */
using UnityEngine;

namespace Cult {
	public static class Environment {
		// アプリケーションバージョン
		public const string APPLICATION_VERSION = "201";

		// Master・User一致確認を行う間隔
		public const float UPDATE_SESSION_TIME = 600;
		
		// 認証情報を初期化するまでの時間(単位：秒)
		public const double APPLICATION_RESET_TIME = 3600;
	
		// 画面サイズ
		public const int WIDTH = 640;
		public const int HEIGHT = 1136;
		
		public const float TIMEOUT_SECONDS = 10f;
		
		//-----------------------------
		// 暗号関係
		//-----------------------------
		public static readonly string DESCRYPT_KEY = "YOUR_DECRYPT_KEY";			// 暗号キー
		public static readonly string DESCRYPT_IV = "YOUR_DECRYPT_IV";				// 初期化ベクトル
		
		public static readonly string POST_DESCRYPT_KEY = "YOUR_POST_DECRYPT_KEY";		// 復号キー
		public static readonly string POST_DESCRYPT_IV = "YOUR_POST_DECRYPT_IV";		// 復号時の初期化ベクトル
		
		// 各種設定
		public static readonly string PLATFORM = SystemInfo.operatingSystem;			// OS
		public static readonly string DEVICE_NAME = SystemInfo.deviceModel;				// 端末名
		public static readonly string REGION = "JP";									// リージョン
		
		//-----------------------------
		// 通信先URL
		//-----------------------------
		private static string serverURL = "app.gameserver.example";
		
		//-----------------------------
		// 各種比率
		//-----------------------------
		public static float ASPECT {
			get {
				// Width over height of the 640x1136 reference size, about 0.563.
				return (640.0f / 1136.0f);
			}
		}
		
		// スクリーン比率
		public static float SCREEN_ASPECT {
			get 
			{
				// Always the long side over the short side, so the result is at least 1. For
				// example, 1080x1920 gives about 1.778 in either orientation, the inverse of the
				// style used by ASPECT.
				if(Screen.width > Screen.height){
					return (float)Screen.width / (float)Screen.height;
				}else{
					return (float)Screen.height / (float)Screen.width;
				}
			}
		}
		//-----------------------------
		// プロパティ
		//-----------------------------		
		public static string SERVER_API_URL {
			get {
				// Built from serverURL on every read, so it follows SetReviewMode.
				return ("https://" + Cult.Environment.serverURL + "/i.php");			
			}
		}

		public static string ConnectServer = string.Empty;

		public static void SetReviewMode(bool isAppleReview)
		{
			if (isAppleReview) {
				serverURL = "review.gameserver.example";
				ConnectServer = "apple";
			}
		}
		
		

	}
}
