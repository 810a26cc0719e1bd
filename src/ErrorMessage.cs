/// <summary>
/// Maps game API result codes to the Japanese title and body text shown to the player for errors,
/// notices and confirmations. Each instance builds its own table of MessageData records, keyed by
/// the integer value of a GameAPIResult.ResultCode. GetMessageData scans that table in order and
/// returns the matching record. No other state exists, so an instance can be queried any number of
/// times in any order. A code with no entry yields null, and the caller must decide what to show in
/// that case.
/// </summary>
public class ErrorMessage
{
	/// <summary>
	/// The lookup table is filled by a field initializer, so every new ErrorMessage allocates its
	/// own array and records when it is constructed. Each entry stores the enum member cast to int,
	/// which is the value GetMessageData compares against. The array is not sorted by code, so
	/// lookups are linear. Order matters only when two entries hold the same integer: the scan
	/// stops at the first one, and a later duplicate is never returned. Many codes carry identical
	/// title and body text, such as the purchase-failure and "not enough crystals" groups. Adding a
	/// new code therefore needs its own entry even when its text repeats an existing one. Body
	/// strings contain \n escapes, so they span several lines when shown as-is.
	/// </summary>
	private MessageData[] table = new MessageData[]{
		new MessageData((int)GameAPIResult.ResultCode.NET_CONNECT, 
		"ネットワーク接続エラー", 
		"サーバとの接続に失敗しました。\n通信状況の良い場所で再度お試しください。")
		
		,new MessageData((int)GameAPIResult.ResultCode.NET_TIMEOUT, 
		"ネットワーク通信エラー", 
		"通信がタイムアウトしました。\n通信状況の良い場所で再度お試しください。")
		
		,new MessageData((int)GameAPIResult.ResultCode.MAINTENANCE, 
		"メンテナンス中です", 
		"ただいまメンテナンス中です。\nご迷惑をおかけしますが、終了まで今しばらくお待ちください。")
		
		,new MessageData((int)GameAPIResult.ResultCode.APPUPDATE, 
		"アプリが更新されました", 
		"新しいバージョンがあります。\nストアでアプリをアップデートしてください。")

		,new MessageData((int)GameAPIResult.ResultCode.DATA_READ, 
		"データ読み込みエラー", 
		"サーバのデータ異常により、現在このエリアに入れません。\n恐れ入りますが、修正をしばらくお待ちください。")
		
		,new MessageData((int)GameAPIResult.ResultCode.DATA_END_BONUS_COMPLETE, 
		"ボーナス取得エラー", 
		"スコア評価スターコンプリート報酬の受け取りに失敗しました。")
		
		,new MessageData((int)GameAPIResult.ResultCode.DATA_READ_MISSION, 
		"報酬取得エラー", 
		"デイリーミッションの報酬の受け取りに失敗しました。")
		
		,new MessageData((int)GameAPIResult.ResultCode.DATA_READ_MISSION_PARAMETER, 
		"ミッションデータ異常", 
		"デイリーミッションの結果について不正なデータが発見されました。再度やり直してください。")
		
		,new MessageData((int)GameAPIResult.ResultCode.DATA_READ_MISSION_NO_EXIST, 
		"ミッション期限切れ", 
		"ミッション期限を過ぎました。一度本部へ戻りましょう")

		,new MessageData((int)GameAPIResult.ResultCode.DATA_FRIEND_INFO, 
		"フレンド情報取得失敗", 
		"フレンドの情報の取得に失敗しました。\nこの人は現在、フレンドではありません。")
		
		,new MessageData((int)GameAPIResult.ResultCode.DATA_REQUEST_INFO, 
		"フレンド申請取得失敗", 
		"申請情報の取得に失敗しました。\nタッチの差で申請がキャンセルになったようです。")
		
		,new MessageData((int)GameAPIResult.ResultCode.INVALID_REQUEST_RECEIVE, 
		"フレンド申請失敗", 
		"このユーザーは、すでにフレンド申請を送信済みの相手です。")
		
		,new MessageData((int)GameAPIResult.ResultCode.INVALID_REQUEST_FULL, 
		"フレンドがいっぱいです", 
		"あなたのフレンドがいっぱいなので、これ以上フレンドを作れません。")

		,new MessageData((int)GameAPIResult.ResultCode.INVALID_HEART_SEND, 
		"ハート送信失敗", 
		"同じフレンドに対して連続してハートを送ることはできません。\n1時間以上間を置いて送信してください。")
		
		,new MessageData((int)GameAPIResult.ResultCode.INVALID_APPROVE_FULL, 
		"フレンド追加失敗", 
		"相手のフレンドがいっぱいです！　フレンド申請をキャンセルします。")
		
		,new MessageData((int)GameAPIResult.ResultCode.INVALID_APPROVE_NO_TUTORIAL, 
		"チュートリアル未完了です", 
		"このユーザーはまだチュートリアルを完了していないようです。\nもう少しプレイしてもらってから再度検索してください。")
		
		,new MessageData((int)GameAPIResult.ResultCode.INVALID_REQUEST_TARGET_FULL, 
		"フレンド申請できません", 
		"このユーザーはフレンド数がいっぱいのため、フレンド申請できません。")
		
		,new MessageData((int)GameAPIResult.ResultCode.NO_FRIEND, 
		"お願い相手がいません", 
		"お願いを送信できるフレンドがいません。\n同じフレンドにお願いを送れるのは8時間に1回です。新しくフレンドを作るか、時間経過をお待ちください。")
		
		,new MessageData((int)GameAPIResult.ResultCode.NO_SELECT_FRIEND, 
		"誰も選択されていません", 
		"お願いを送るフレンドを誰も選択していません。最低でも一人、お願いを送る人を選択してください。")
		
		,new MessageData((int)GameAPIResult.ResultCode.COOL_TIME_REQUEST_HEART, 
		"お願い送信失敗", 
		"ハートのお願いを送れるのは、同じフレンドに対して8時間に1回までです。\nもう一度送れるようになるまでしばらくお待ちください。")
		
		, new MessageData((int)GameAPIResult.ResultCode.COOL_TIME_REQUEST_HELP, 
		"お願い送信失敗", 
		"関所通過のヘルプのお願いを送れるのは、同じフレンドに対して8時間に1回までです。\nもう一度送れるようになるまでしばらくお待ちください。")

		,new MessageData((int)GameAPIResult.ResultCode.INVALID_APPROVE_PARAMETER, 
		"フレンド承認エラー", 
		"選択したフレンド申請がタッチの差で無効になったため、相手をフレンドに追加することができませんでした。")
		
		,new MessageData((int)GameAPIResult.ResultCode.INVALID_APPROVE_TUTORIAL, 
		"まだ申請できません", 
		"チュートリアルを突破するまで、フレンドを申請することはできません。\nもう少しプレイしてから、再度お試しください。")
		
		,new MessageData((int)GameAPIResult.ResultCode.LACK_HELP, 
		"ヘルプ数が足りません", 
		"関所を通過するために必要な「フレンドの手助け」が足りません。\nフレンドにお願いして、手助けしてもらいましょう！")
		
		,new MessageData((int)GameAPIResult.ResultCode.LACK_CRISTE, 
		"クリステが足りません", 
		"関所を通過するために必要な「クリステ」が足りません。\nOKを押すとショップへ移動します。")
		
		,new MessageData((int)GameAPIResult.ResultCode.EXPIRE_CRISTE, 
		"クリステが足りません", 
		"関所通過に必要なクリステが足りません。所持クリステの有効期限が切れました。\nクリステの有効期限は取得時から180日です。OKを押すとショップへ移動します。")
		
		,new MessageData((int)GameAPIResult.ResultCode.LIMIT_HEART, 
		"ハート上限増加エラー", 
		"ハートの所持数上限はすでに最大値です。これ以上増やすことはできません。")
		
		,new MessageData((int)GameAPIResult.ResultCode.LACK_ITEM, 
		"所持数不足", 
		"使用しようとしたアイテムは、現在所有していません。ショップで購入しましょう！")
		
		,new MessageData((int)GameAPIResult.ResultCode.SHOP_BUY_LIMIT, 
		"購入できません", 
		"このアイテムは1人1個しか所持することができません。")
		
		,new MessageData((int)GameAPIResult.ResultCode.SHOP_LACK_CRISTE, 
		"クリステが足りません", 
		"購入に必要なクリステが足りません。OKを押すとショップへ移動します。")
		
		,new MessageData((int)GameAPIResult.ResultCode.SHOP_LACK_GOLDE, 
		"ゴールデが足りません", 
		"購入に必要なゴールデが足りません。OKを押すとショップへ移動します。")
		
		,new MessageData((int)GameAPIResult.ResultCode.SHOP_MAX_ITEM, 
		"これ以上持てません", 
		"このアイテムはこれ以上持てません。貯めこまずに使ってみましょう！")

		,new MessageData((int)GameAPIResult.ResultCode.SHOP_BUY_TIME_LIMIT, 
		"販売期間終了", 
		"このアイテムの販売期間は終了しました。再販される日をお待ちください。")
		
		,new MessageData((int)GameAPIResult.ResultCode.SHOP_BUY_TIME_LIMIT_FULL_GOLD, 
		"クリステが足りません", 
		"購入に必要なクリステが足りません。OKを押すとショップへ移動します。")
		
		,new MessageData((int)GameAPIResult.ResultCode.SHOP_BUY_TIME_LIMIT_FULL_GOLD_2, 
		"販売期間終了", 
		"このゴールデセットの販売期間は終了しました。恐れ入りますが、一度ショップに入り直してください。")
		
		,new MessageData((int)GameAPIResult.ResultCode.SHOP_BUY_CRISTE_APPROVE_FAIL, 
		"クリステ購入失敗", 
		"クリステの購入に失敗しました。恐れ入りますが、もう一度やり直してください。（この時点では決済は完了していません）")
		
		,new MessageData((int)GameAPIResult.ResultCode.SHOP_BUY_CRISTE_AGE_LIMIT_MAX, 
		"年齢制限に到達しました", 
		"あなたの年齢では、月にこれ以上課金することはできません。OKを押すと年齢設定を変更できます。")

		,new MessageData((int)GameAPIResult.ResultCode.SHOP_BUY_CRISTE_PARAM_NG, 
		"クリステ購入失敗", 
		"クリステの購入に失敗しました。\n恐れ入りますが、購入をはじめからやり直してください。（この時点では決済は完了していません）")

		,new MessageData((int)GameAPIResult.ResultCode.SHOP_BUY_CRISTE_RECEIPT_NG, 
		"クリステ購入失敗", 
		"クリステの購入に失敗しました。\n恐れ入りますが、購入をはじめからやり直してください。（この時点では決済は完了していません）")

		,new MessageData((int)GameAPIResult.ResultCode.SHOP_BUY_CRISTE_SAME_FAIL, 
		"購入済みです", 
		"このクリステはすでに購入処理が完了しています。\n恐れ入りますが、追加で購入したい場合ははじめからやり直してください。")

		,new MessageData((int)GameAPIResult.ResultCode.SHOP_BUY_CRISTE_START_FAIL, 
		"クリステ購入失敗", 
		"クリステの購入に失敗しました。\n恐れ入りますが、購入をはじめからやり直してください。（この時点では決済は完了していません）")

		,new MessageData((int)GameAPIResult.ResultCode.SHOP_BUY_CRISTE_START_FAIL_2, 
		"クリステ購入失敗", 
		"クリステの購入に失敗しました。\n恐れ入りますが、購入をはじめからやり直してください。（この時点では決済は完了していません）")

		,new MessageData((int)GameAPIResult.ResultCode.SHOP_BUY_CRISTE_START_FAIL_3, 
		"クリステ購入失敗", 
		"このセットの販売期間は終了しました。\n恐れ入りますが、購入をはじめからやり直してください。（この時点では決済は完了していません）")

		,new MessageData((int)GameAPIResult.ResultCode.SHOP_BUY_CRISTE_START_FAIL_4, 
		"クリステ購入失敗", 
		"クリステの購入に失敗しました。\n恐れ入りますが、購入をはじめからやり直してください。（この時点では決済は完了していません）")

		,new MessageData((int)GameAPIResult.ResultCode.NOT_SANDBOX, 
		"環境エラー", 
		"開発環境でしか実行できない機能にアクセスしました。\nもう一度やり直しても同一のエラーが出る場合は、運営にお問い合わせください。")
		
		,new MessageData((int)GameAPIResult.ResultCode.LACK_FPOINT, 
		"フレンドポイントが足りません", 
		"交換に必要なフレンドポイントが足りません。フレンドにハートを送って、フレンドポイントを貯めましょう！")
		
		,new MessageData((int)GameAPIResult.ResultCode.SHOP_LACK_CRISTE_WITH_EXPIRE, 
		"クリステが足りません", 
		"購入に必要なクリステが足りません。所持クリステの有効期限が切れました。\nクリステの有効期限は取得時から180日です。OKを押すとショップへ移動します。")
		
		,new MessageData((int)GameAPIResult.ResultCode.ADMOB_RIGHT_CRISTE_LACK, 
		"クリステが足りません", 
		"購入に必要なクリステが足りません。所持クリステの有効期限が切れました。\nクリステの有効期限は取得時から180日です。OKを押すとショップへ移動します。")
		
		,new MessageData((int)GameAPIResult.ResultCode.SHOP_BUY_CRISTE_AGE_NG, 
		"年齢を設定してください", 
		"あなたの年齢が設定されていません。クリステ購入には年齢情報が必要です。\nOKを押して年齢を設定してください。")
		
		,new MessageData((int)GameAPIResult.ResultCode.OTHER_ERROR, 
		"クリステ購入失敗", 
		"クリステの購入に失敗しました。恐れ入りますが、購入をはじめからやり直してください。（この時点では決済は完了していません）")

		,new MessageData((int)GameAPIResult.ResultCode.SHOP_BUY_CRISTE_CANCEL, 
		"購入キャンセル", 
		"クリステの購入をキャンセルしました。")
		
		,new MessageData((int)GameAPIResult.ResultCode.SHOP_BUY_CRISTE_TIMEOUT, 
		"クリステを補充しました", 
		"クリステ購入の決済後、購入分を受け取る前にアプリが強制終了したデータが見つかりました。受け取れなかった分のクリステを補充します！")
		
		, new MessageData((int)GameAPIResult.ResultCode.AD_VIEW_CYCLE_STEP_MAX,
		"クリステ獲得！",
		"広告閲覧ボーナスのクリステを獲得しました！　これを使ってもっとおばおけを楽しんでくださいね！\n\n※OKを押してもクリステが反映されない場合は、一度防衛本部に戻るか、アプリを再起動してください。")
		
		, new MessageData((int)GameAPIResult.ResultCode.AD_VIEW_CYCLE_STEP_MAX_LEVEL,
		"クリステ獲得！",
		"広告閲覧ボーナスのクリステを獲得しました！　早速、これを使って関所を突破しましょう！\n\n※OKを押してもクリステが反映されない場合は、一度防衛本部に戻るか、アプリを再起動してください。")

		,new MessageData((int)GameAPIResult.ResultCode.NEED_APPLICATION_RESTART,
		"アプリを再起動してください",
		"エラーが発生しました。恐れ入りますが\nアプリを再起動してください。\n\n直前でクリステ購入処理を完了していた場合、再起動後にクリステが付与されます。")
		
		,new MessageData((int)GameAPIResult.ResultCode.NO_INVITATION_REQUEST, 
		"招待送信失敗", 
		"このユーザーはすでに他の招待を受けてゲームを開始しています")
		
		,new MessageData((int)GameAPIResult.ResultCode.INVALID_INVITATION_CODE_CATCH, 
		"招待コード発行失敗", 
		"招待コードが発行できませんでした。恐れ入りますが、一度マイページに戻ってやり直してください。")
		
		,new MessageData((int)GameAPIResult.ResultCode.INVITATION_HAS_EXPIRATION, 
		"有効期限が切れています", 
		"この招待コードは有効期限が切れています。恐れ入りますが、お友達にもう一度発行してもらえるようお願いしてください。")
		
		,new MessageData((int)GameAPIResult.ResultCode.INVITATION_INVAID, 
		"このコードは使えません", 
		"この招待コードはあなたが自分で発行したもののようです。他の人が発行したコードを入力してください。")

		,new MessageData((int)GameAPIResult.ResultCode.INVITATION_INVAID_2, 
		"コードが存在しません", 
		"その招待コードは存在していないか、有効期限切れにより削除されています。確認の上、もう一度やり直してください。")

		,new MessageData((int)GameAPIResult.ResultCode.INVITATION_INVAID_3, 
		"招待コード入力済", 
		"あなたはすでに招待コードを入力済みです。招待コードは1人1回しか入力できません。")
		
		,new MessageData((int)GameAPIResult.ResultCode.INVITATION_NOT_PLAYED_STAGE, 
		"もう少しプレイしてください", 
		"招待ボーナスを受け取れるのは、ステージ5：エチゼンのクリア後です。クリア後にもう一度入力しに来てください！")

		,new MessageData((int)GameAPIResult.ResultCode.INVITATION_NOT_PLAYED_STAGE_2, 
		"もう少しプレイしてください", 
		"招待コードの入力は、ステージ5：エチゼンのクリア後から可能です。クリア後にもう一度入力しに来てください！")
		
		,new MessageData((int)GameAPIResult.ResultCode.LACK_HEART, 
		"ハート不足", 
		"ハートが不足しています。")
		
		,new MessageData((int)GameAPIResult.ResultCode.LACK_CRISTE_FOR_CHANGE_MONSTER_IN_GAME, 
		"クリステが足りません", 
		"コンティニューに必要なクリステが足りません。\nOKを押すとショップへ移動します。")
		
		,new MessageData((int)GameAPIResult.ResultCode.NO_RESULT_DATA, 
		"リザルトデータエラー", 
		"ステージのクリア情報の送信に失敗しました。リトライしますか？")
		
		, new MessageData((int)GameAPIResult.ResultCode.INVALID_RESULT_DATA, 
		"リザルトデータエラー", 
		"ステージのクリア情報の送信に失敗しました。リトライしますか？")
		
		,new MessageData((int)GameAPIResult.ResultCode.INVALID_RESULT_DATA_EVOLUTION_LIMIT, 
		"リザルトデータエラー", 
		"ステージのクリア情報の送信に失敗しました。リトライしますか？")
		
		,new MessageData((int)GameAPIResult.ResultCode.INVALID_RESULT_EVOLUTION_NOQUEST_COND, 
		"オバケのレベルが足りません", 
		"このステージは「進化ノルマ面」です。\n今のオバケではクリア条件を満たすことができません。高いレベルのオバケで挑んでください。")
		
		,new MessageData((int)GameAPIResult.ResultCode.INVALID_RESULT_DATA_GIVEUP, 
		"クリステが足りません", 
		"コンティニューに必要なクリステが足りません。所持クリステの有効期限が切れました。\nクリステの有効期限は取得時から180日です。OKを押すとショップへ移動します。")
		
		,new MessageData((int)GameAPIResult.ResultCode.STAGE_GIVEUP_CONFIRM, 
		"本当によろしいですか？", 
		"クリア情報の送信をあきらめると、獲得したゴールデやおばけ、スコアは無効化されます。本当によろしいですか？")
		
		,new MessageData((int)GameAPIResult.ResultCode.STAGE_NOT_LOGGED_IN, 
		"ネットワーク接続エラー", 
		"サーバとの接続に失敗しました。電波状況の良いところでプレイしてください。\n通信をリトライしますか？")
		
		,new MessageData((int)GameAPIResult.ResultCode.ALREADY_LV_MAX, 
		"本部レベルがMAXです", 
		"これ以上本部の強化はできません。\n上限が解放されるまでしばらくお待ちください。")
		
		,new MessageData((int)GameAPIResult.ResultCode.LACK_GOLDE_FOR_UPGRADE, 
		"ゴールデが足りません", 
		"本部強化に必要なゴールデが足りません。\nOKを押すとショップへ移動します。")
		
		,new MessageData((int)GameAPIResult.ResultCode.ALREADY_LIFE_LIMIT, 
		"ハートが最大値です", 
		"これ以上ハートを増やせません。ステージに挑戦しましょう！")
		
		,new MessageData((int)GameAPIResult.ResultCode.LIFE_ADD_SHORTAGE, 
		"クリステが足りません", 
		"ハートの購入に必要なクリステが足りません。OKを押すとショップへ移動します。")
		
		,new MessageData((int)GameAPIResult.ResultCode.ENTERNAME_INVALID_EMPTY, 
		"名前を入力してください", 
		"名前が何も入力されていません。再度名前を入力してください。")
		
		,new MessageData((int)GameAPIResult.ResultCode.ENTERNAME_INVALID_NGWORD, 
		"その名前は使えません", 
		"入力した名前には不適切な表現が含まれています。別の名前を入力してください。")
		
		,new MessageData((int)GameAPIResult.ResultCode.ENTERNAME_INVALID_NGWORD_FRIEND_ID, 
		"クリステが足りません", 
		"ハートの購入に必要なクリステが足りません。所持クリステの有効期限が切れました。\nクリステの有効期限は取得時から180日です。OKを押すとショップへ移動します。")
		
		,new MessageData((int)GameAPIResult.ResultCode.INVALID_ITEM_CODE, 
		"アイテムコード認証失敗", 
		"入力されたアイテムコードは存在しません。コードをお確かめの上、もう一度入力してください。")
		
		,new MessageData((int)GameAPIResult.ResultCode.INVALID_ITEM_CODE_NO_PUBLISH, 
		"コード有効期限切れ", 
		"このキャンペーンは終了済みです。申し訳ありません！")
		
		,new MessageData((int)GameAPIResult.ResultCode.INVALID_ITEM_CODE_PAST_PUBLISH, 
		"アイテムコード認証失敗", 
		"このアイテムコードは使用済みです。個人に割り振られるもので、ご自身で使った記憶がない場合は、運営にお問い合わせください。")
		
		,new MessageData((int)GameAPIResult.ResultCode.INVALID_ITEM_CODE_NO_MULTIPLE_JOIN, 
		"アイテム受け取り済み", 
		"このキャンペーンのアイテムコードは、1人1つしか入力できません。ご了承ください。")
		
		,new MessageData((int)GameAPIResult.ResultCode.INVALID_ITEM_CODE_OTHER, 
		"アイテム受け取り失敗", 
		"特典アイテムの付与に失敗しました。恐れ入りますが、何度か試しても成功しない場合は、運営にお問い合わせください。")
		
		,new MessageData((int)GameAPIResult.ResultCode.INVALID_MOVE_CODE, 
		"引き継ぎコード認証失敗", 
		"入力された引き継ぎコードは存在しません。コードをお確かめの上、もう一度入力してください。")
		
		,new MessageData((int)GameAPIResult.ResultCode.INVALID_ADD_MOVE_CODE, 
		"引き継ぎコード発行失敗", 
		"有効な引き継ぎコードが残っているにも関わらず、新たなコード発行命令がありました。恐れ入りますが、発行済みコードをご使用ください。")
		
		,new MessageData((int)GameAPIResult.ResultCode.INVALID_ADD_MOVE_CODE_2, 
		"引き継ぎコード発行失敗", 
		"引き継ぎコードの作成に失敗しました。恐れ入りますが、もう一度やり直してください。")
		
		,new MessageData((int)GameAPIResult.ResultCode.INVALID_MOVE_CODE_2, 
		"コード有効期限切れ", 
		"入力された引き継ぎコードは有効期限が切れています。元の端末で新しいコードを発行してください。")
		
		,new MessageData((int)GameAPIResult.ResultCode.INVALID_MOVE_CODE_3, 
		"引き継ぎコード認証失敗", 
		"引き継ぎ先のユーザーと入力したユーザーのIDが同一です。引き継ぎコードは新しいアカウントで入力してください。")

		,new MessageData((int)GameAPIResult.ResultCode.ROULETTE_LACK_CRISTE, 
		"クリステが足りません", 
		"ルーレット実行に必要なクリステが足りません。OKを押すとショップへ移動します。")
		
		,new MessageData((int)GameAPIResult.ResultCode.ROULETTE_LACK_FPOINT, 
		"フレンドポイントが足りません", 
		"ルーレット実行に必要なフレンドポイントが足りません。")
		
		,new MessageData((int)GameAPIResult.ResultCode.ROULETTE_DATA_INVALID, 
		"実行データエラー", 
		"ルーレット実行に関するデータが正しくありません。\nツール使用などの心当たりがない場合は、恐れ入りますが運営にお問い合わせください。")
		
		,new MessageData((int)GameAPIResult.ResultCode.ROULETTE_PERIOD_END, 
		"ルーレット実行失敗", 
		"このルーレットの開催期間は終了しました。\n次回のルーレット開催をしばらくお待ち下さい。")
		
		,new MessageData((int)GameAPIResult.ResultCode.ROULETTE_LACK_CRISTE_WITH_EXPIRE, 
		"クリステが足りません", 
		"ルーレット実行に必要なクリステが足りません。所持クリステの有効期限が切れました。\nクリステの有効期限は取得時から180日です。OKを押すとショップへ移動します。")
		

		,new MessageData((int)GameAPIResult.ResultCode.INVALID_BINGO_PARAMETER, 
		"ビンゴデータエラー", 
		"ビンゴの情報が読み込めませんでした。一部データに破損があるようです。\n恐れ入りますが、運営にお問い合わせください。")
		
		,new MessageData((int)GameAPIResult.ResultCode.INVALID_BINGO_RATE, 
		"ビンゴデータエラー", 
		"ビンゴの情報が読み込めませんでした。一部データに破損があるようです。\n恐れ入りますが、運営にお問い合わせください。")
		
		,new MessageData((int)GameAPIResult.ResultCode.NO_BINGO_PARAMETER, 
		"ビンゴデータエラー", 
		"ビンゴの情報が読み込めませんでした。ビンゴのプレイデータが存在しないようです。\n恐れ入りますが、運営にお問い合わせください。")
		
		,new MessageData((int)GameAPIResult.ResultCode.NO_BINGO_PLAY_PERIOD, 
		"ビンゴ開催期間外です", 
		"このビンゴは現在開催されていません。\n新たに開催されるまで、今しばらくお待ちください。")

		,new MessageData((int)GameAPIResult.ResultCode.NO_EVENT_PLAY_PERIOD, 
		"イベント開催期間外です", 
		"このイベントは現在開催されていません。\n新たに開催されるまで、今しばらくお待ちください。")
		
		,new MessageData((int)GameAPIResult.ResultCode.INVALID_LEADER_NUMBER, 
		"オバケ編成エラー", 
		"オバケ編成にリーダーが設定されていません。\n必ずリーダーは設定しなければなりません。")
		
		,new MessageData((int)GameAPIResult.ResultCode.INVALID_MONSTER_DATA, 
		"オバケ所持情報エラー", 
		"編成に含まれるオバケは、あなたの所持していないオバケのようです。\n恐れ入りますが、運営にお問い合わせください。")
		
		,new MessageData((int)GameAPIResult.ResultCode.NO_GACHA_PERIOD, 
		"このガチャは終了しました", 
		"このガチャは実施期間が終了済です！　新しいガチャのラインナップにご期待ください！")
		
		,new MessageData((int)GameAPIResult.ResultCode.LACK_GOLDE_GACHA, 
		"ゴールデが足りません", 
		"ガチャに必要なゴールデが足りません。OKを押すとショップへ移動します。")
		
		,new MessageData((int)GameAPIResult.ResultCode.LACK_CRISTE_GACHA, 
		"クリステが足りません", 
		"ガチャに必要なクリステが足りません。OKを押すとショップへ移動します。")
		
		,new MessageData((int)GameAPIResult.ResultCode.LACK_FPOINT_GACHA, 
		"フレンドポイントが足りません", 
		"ガチャに必要なフレンドポイントが足りません。フレンドにハートを送って、フレンドポイントを貯めましょう！")

		,new MessageData((int)GameAPIResult.ResultCode.LACK_GOLDE_GACHA_2, 
		"ゴールデが足りません", 
		"ガチャに必要なゴールデが足りません。ステージをクリアするなどしてゴールデを貯めましょう！")

		,new MessageData((int)GameAPIResult.ResultCode.LACK_CRISTE_GACHA_2, 
		"クリステが足りません", 
		"ガチャに必要なクリステが足りません。クリステは購入する他、レベルアップやステージの★3獲得などで集められます！")

		,new MessageData((int)GameAPIResult.ResultCode.DATA_GET, 
		"データ取得エラー", 
		"サーバからのデータの取得に失敗しました。もう一度通信を行います。")
		
		,new MessageData((int)GameAPIResult.ResultCode.DERIVED_GET, 
		"データ取得エラー", 
		"サーバからのデータの取得に失敗しました。もう一度通信を行います。")
		
		,new MessageData((int)GameAPIResult.ResultCode.MASTER_DATA_RETRY_MESSAGE, 
		"データ取得エラー", 
		"ゲームデータの取得に失敗しました。\nOKを押すともう一度通信を行います。")
		
		,new MessageData((int)GameAPIResult.ResultCode.USER_DATA_RETRY_MESSAGE, 
		"データ取得エラー", 
		"ユーザーデータの取得に失敗しました。\nOKを押すともう一度通信を行います。")
		
		,new MessageData((int)GameAPIResult.ResultCode.STAGE_CLEAR_ORIGINAL_ERROR_MESSAGE, 
		"ネットワーク接続エラー", 
		"ステージのクリア情報の送信に失敗しました。通信状況の良い場所でプレイしてください。\n通信をリトライしますか？")
		
		,new MessageData((int)GameAPIResult.ResultCode.STAGE_CLEAR_ERROR_CONFIRM_GO_TO_MY_PAGE, 
		"本部へ戻りますか？", 
		"クリア情報の送信をあきらめて本部へ戻ると、獲得したゴールデやおばけ、スコアは無効化されます。本当によろしいですか？")
		
		,new MessageData((int)GameAPIResult.ResultCode.SHOP_BUY_CRYSTAL_AGE_UNKNOWN, 
		"年齢を設定してください", 
		"あなたの年齢が設定されていません。クリステ購入には年齢情報が必要です。\nOKを押して年齢を設定してください。")
		
		,new MessageData((int)GameAPIResult.ResultCode.SHOP_BUY_CRYSTAL_GOOGLE_AND_APPLE_PURCHASE_CANCEL, 
		"購入キャンセル", 
		"クリステの購入をキャンセルしました。")
		
		,new MessageData((int)GameAPIResult.ResultCode.SHOP_BUY_CRYSTAL_GOOGLE_AND_APPLE_PURCHASE_ERROR, 
		"クリステ購入失敗", 
		"ストアでの決済に失敗しました。\n恐れ入りますが、購入をはじめからやり直してください。")
		
		,new MessageData((int)GameAPIResult.ResultCode.SHOP_BUY_CRYSTAL_PLUGIN_NOTIFICATION_ERROR_MESSAGE, 
		"決済エラー", 
		"ストアからの応答がありません。恐れ入りますが\nアプリを再起動してください。\n\n決済が完了していた場合、再起動後にクリステが付与されます。")
		
	};
	
	/// <summary>
	/// Holds one row of the table: a result code and the title and body text paired with it.
	/// Because it is a class, GetMessageData hands callers the table's own instance rather than a
	/// copy. Writing to its public fields changes what this ErrorMessage returns for that code on
	/// every later call.
	/// </summary>
	public class MessageData
	{
		/// <summary>
		/// Holds the enum member cast to int. GetMessageData casts the requested code the same way,
		/// so both sides of the match are plain integers. Two different enum members with the same
		/// underlying number are indistinguishable here.
		/// </summary>
		public int resultCode;
		/// <summary>
		/// In the entries above, title is the short heading and message the longer body, which may
		/// include \n line breaks and OK-button instructions. Both are used verbatim, with no
		/// formatting or placeholders substituted.
		/// </summary>
		public string title, message;
		
		/// <summary>
		/// Copies the three arguments into the fields unchanged. Nothing is validated, so a null
		/// string or an int that matches no ResultCode member is stored as given. Such a record is
		/// then returned or skipped like any other.
		/// </summary>
		public MessageData(int resultCode_, string title_,string message_)
		{
			// The trailing underscores on the parameter names keep them distinct from the fields,
			// so the assignments need no this. qualifier.
			resultCode = resultCode_;
			title = title_;
			message = message_;
		}
	};
	

	
	/// <summary>
	/// Returns the first table entry whose stored code equals the integer value of resultCode, or
	/// null if none does. For example, passing NET_TIMEOUT first compares against entry 0
	/// (NET_CONNECT). That check fails unless both members share a number, and the scan then
	/// matches entry 1 and returns it. In the worst case, such as a code with no entry, the whole
	/// table is walked. The method reads the table without changing it, so repeated calls with the
	/// same code return the same instance.
	/// </summary>
	public MessageData GetMessageData(GameAPIResult.ResultCode resultCode)
	{
		// Scans forward from index 0, because the array has no index or sort order to search by. A
		// miss therefore costs one comparison per entry.
		for(int i=0; i < table.Length; i++)
		{
			// Casts the requested enum to int so it compares directly with the stored int. An enum
			// value outside the declared members, such as one produced by casting an arbitrary
			// number, still matches by number if an entry happens to hold it.
			if((int)resultCode == table[i].resultCode)
			{
				// Returns the stored instance itself and ends the scan here. If two entries ever
				// hold the same integer, the earlier one in the array always wins.
				return table[i];
			}
		}
		
		// Reached only when no entry matches, for example a ResultCode member that has no row in
		// the table. Callers must check for null before reading title or message, or they will get
		// a NullReferenceException.
		return null;
	}
}
