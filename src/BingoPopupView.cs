/*
 * Plays the celebration for each newly available bingo in turn, as a state machine driven frame by
 * frame from Update. Show collects the bingos that are available but not yet achieved, blocks UI
 * input and starts the first phase. Each bingo then passes through the cell motion, the growing
 * Bingo or Complete image, and the bonus popup. The flow waits there until bingoBonusPopupClose,
 * which drops the finished bingo and either restarts the motion for the next one or restores
 * input.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BingoPopupView : MonoBehaviour
{
	private const float expansionRate = 0.05f;//扩大倍率
	private const float expansionInterval = 0.005f;//扩大倍率的时间间隔
	private const float timeout = 0.4f;//Bingo图片字样消失之前放大至极限停滞的时间
	private const float approachDistance = 0.2f;

	private List<UserBingoBonus> userBingos;//Bingo列表
	private UserBingoBonus userBingo;//Bingo

	private DataBingoBonus bingoBonus;
	private BingoBonusView bonusView;
	private Bingo bingoView;//Bingo视图
	private GameObject bingo;//Bingo图片
	private GameObject effect;//波纹的效果
	private UIWidget bingoWidget;
	private Vector2 targetSize;//Bingo原始大小
	private Vector2 expansionSize;//Bingo扩大大小
	private float interval;//Bingo扩大倍率的时间间隔计时器
	private float timeoutInterval;//Bingo放大极限的计时器
	public bool bonusPopup;//NGUI并行运行的原因，每次弹出Bonus的计时器
	public bool bonusPopupClosed;

	//每一个直线格子一起Bingo时检测格子坐标性
	private Dictionary<int, GameObject> posObjMap; //预设3*3阵列中的物体
	/// <summary>
	/// Keyed by a running number from 1, with one entry per cell of the bingo; the SortedDictionary
	/// keeps the entries in that order while they animate.
	/// </summary>
	private SortedDictionary<int, List<GameObject>> objsMap; //开启运动GameObject们的map
	private Dictionary<int, bool> objsMoveDirMap; //运动方向
	private Dictionary<int, float> objsMoveTimeMap;
	private Dictionary<int, Vector3> objsMoveTargetMap;
	private Dictionary<int, Vector3> objsBeginPosMap;
	private float limitMotionTime; //动画时间闸门

	private bool isBingoMotion, isBingoPopup, isBingoBonusPopup;
	private bool inBingoMotion, inBingoPopup, inBingoBonusPopup;

	private int key = 1;
	private float intervalMove = 0.2f;
	private float speed = 150;

	private int eventLayerMaskStackId = -1;

	private bool isBGMReturn;

	private void Awake()
	{
		bonusView = transform.parent.Find("BonusPopup").GetComponent<BingoBonusView>();

		objsMap = new SortedDictionary<int, List<GameObject>>();
		objsMoveDirMap = new Dictionary<int, bool>();
		objsMoveTimeMap = new Dictionary<int, float>();
		objsMoveTargetMap = new Dictionary<int, Vector3>();
		objsBeginPosMap = new Dictionary<int, Vector3>();

		targetSize = Vector2.zero;
		bonusPopup = false;
		bonusPopupClosed = true;
		
		isBingoMotion = false;
		inBingoMotion = false;

		isBingoPopup = false;
		inBingoPopup = false;

		isBingoBonusPopup = false;
		inBingoBonusPopup = false;
	}

	void Update()
	{
		// The current bingo stays set until bingoBonusPopupClose clears it, so a new one is taken
		// only after the previous one has finished.
		if(userBingo == null && userBingos != null && userBingos.Count > 0)
		{
			userBingo = userBingos.First();
		}

		if(userBingo != null)
		{
			if(isBingoMotion)
			{
				if(inBingoMotion)
					bingoMotionRun();
				else
					bingoMotionInitialize();
			}
			else if(isBingoPopup)
			{
				if(inBingoPopup)
					bingoPopupRun();
				else
					bingoPopupInitialize();
			}
			else if(isBingoBonusPopup)
			{
				if(inBingoBonusPopup)
					return;
				
				// After this call both bonus flags are false, so Update does nothing for this
				// bingo until bingoBonusPopupClose.
				bingoBonusPopupInitialize();
			}
		}
	}

	public void Show(Bingo bingo, Dictionary<int, GameObject> posObjMap)
	{
		bingoView = bingo;
		userBingos = Common.userData.UserBingoBonusList.FindAll(s => s.availableState && !s.achieveState);
		this.posObjMap = posObjMap;

		//NOTE: 如果有开启了的Bingo
		if(userBingos != null && userBingos.Count > 0)
		{
			// Input stays blocked for the whole sequence; the stack id is kept so that
			// bingoBonusPopupClose can release it after the last bingo.
			eventLayerMaskStackId = GuiCameraLayerMaskManager.SetEventLayerMask(gameObject, 
				GuiCameraLayerMaskManager.Mask.None);
			gameObject.SetActive(true);

			isBingoMotion = true;
			inBingoMotion = false;
		}
	}

	public void bonusPopupShow()
	{
		if(userBingo != null)
			bonusView.Show(this, userBingo, bingoView);
	}

	private void bingoMotionInitialize()
	{
		if(userBingo.positionStr != string.Empty)
		{
			objsMap.Clear();
			objsMoveTargetMap.Clear();
			objsBeginPosMap.Clear();
			objsMoveDirMap.Clear();
			objsMoveTimeMap.Clear();
			key = 1;

			// positionStr lists cell keys as comma-separated groups joined by semicolons, such as
			// "1,2,3;4,5,6"; a key that does not parse or is missing from posObjMap makes
			// int.Parse or the lookup throw.
			string[] s1 = userBingo.positionStr.Split(';');
			for (int i = 0; i < s1.Length; i++)
			{
				string[] s2 = s1[i].Split(',');
				for (int j = 0; j < s2.Length; j++)
				{
					List<GameObject> list = new List<GameObject>();
					int objKey = int.Parse(s2[j]);

					GameObject obj = posObjMap[objKey];

					GameObject finishMask = obj.transform.Find("Sprite_FinishMask").gameObject;
					GameObject num = obj.transform.Find("Label_Num").gameObject;

					list.Add(finishMask);
					list.Add(num);

					objsMoveTargetMap.Add(key, getTargetPosition(finishMask));
					objsBeginPosMap.Add(key, finishMask.transform.localPosition);

					objsMap.Add(key, list);
					objsMoveDirMap.Add(key, true);
					// The delay uses integer division on the running count. For groups of three,
					// the first group gets -0.2, -0.2 and 0, and the next gets 0, 0 and 0.2; cells
					// at or below zero start at once.
					objsMoveTimeMap.Add(key, (objsMap.Count / s2.Length - 1) * intervalMove);

					key++;
				}
			}

			inBingoMotion = true;
			// Caps the whole motion at 2 seconds; when time runs out, bingoMotionRun drops any
			// cells still moving.
			limitMotionTime = 2f;
		}
	}

	private Vector3 getTargetPosition(GameObject obj)
	{
		Vector3 pos = obj.transform.localPosition;
		
		return new Vector3(pos.x + 10.0f, pos.y + 40.0f, pos.z);
	}

	private bool posCompare(Vector3 pre, Vector3 post)
	{
		// Returns true once pre reaches or passes post on either axis, so a step that overshoots
		// still ends the leg.
		return pre.x >= post.x || pre.y >= post.y;
	}

	private bool posApproach(Vector3 pre, Vector3 post)
	{
		return Vector3.Distance(pre, post) <= approachDistance;
	}

	/// <summary>
	/// 动画方法
	/// </summary>
	private void bingoMotionRun()
	{
		// The local key shadows the field, and 0 means no cell finished this frame. At most one
		// finished cell is removed per frame, after the loop, because a SortedDictionary cannot be
		// changed while it is being enumerated.
		int key = 0;
		limitMotionTime -= Time.deltaTime;
		if (limitMotionTime <= 0)
		{
			// Clearing the map ends the motion and leaves the cells wherever they are.
			objsMap.Clear();
		}

		foreach (KeyValuePair<int, List<GameObject>> s in objsMap) 
		{
			bool dir = objsMoveDirMap[s.Key];
			float time = objsMoveTimeMap[s.Key];
			
			
			Vector3 targetPosition = objsMoveTargetMap[s.Key];
			Vector3 beginPosition = objsBeginPosMap[s.Key];//记录初始位置
			
			bool isDirChange = false;
			
			foreach (GameObject t in s.Value)
			{
				UIWidget w = t.GetComponent<UIWidget>();
				
				Transform pos = t.transform;
				
				if(dir)
				{
					if (time <= 0)
					{
						pos.localPosition = pos.localPosition + (targetPosition - pos.localPosition).normalized * Time.deltaTime * speed;
						
						if(posCompare(pos.localPosition, targetPosition) || posApproach(pos.localPosition, targetPosition))
						{
							isDirChange = true;
						}
					}
					else
					{
						time-=Time.deltaTime;
					}
				}
				else
				{
					pos.localPosition = pos.localPosition + (beginPosition - pos.localPosition).normalized * Time.deltaTime * speed;
					
					if (posCompare(beginPosition, pos.localPosition) || posApproach(beginPosition, pos.localPosition))
					{
						pos.localPosition = beginPosition;
						
						if (s.Value.IndexOf(t) == (s.Value.Count - 1))
						{
							key = s.Key;
						}
					}
				}
			}
			
			dir = isDirChange ? false : dir;
			
			objsMoveDirMap[s.Key] = dir;
			objsMoveTimeMap[s.Key] = time;
		}
		
		if (key != 0)
		{
			objsMap.Remove(key);
		}
		
		if (objsMap.Count == 0)
		{
			isBingoMotion = false;
			inBingoMotion = false;

			isBingoPopup = true;
			inBingoPopup = false;
		}
	}

	private void bingoPopupInitialize()
	{
		if(isComplete())
		{
			bingo =	transform.Find("Sprite_Complete").gameObject;
			
			SoundManager.Instance.PlayBGM((int)SoundManager.BGMType.GOAL);
			isBGMReturn = true;
			StartCoroutine("BGMReturn");
		}
		else
			{
				bingo = transform.Find("Sprite_Bingo").gameObject;
				SoundManager.Instance.PlaySE(9);
			}

		bingoWidget = bingo.transform.GetComponent<UIWidget>();
		bingoWidget.MakePixelPerfect();
		
		targetSize = new Vector2(bingoWidget.width, bingoWidget.height);
		expansionSize = new Vector2(targetSize.x*expansionRate, targetSize.y*expansionRate);
		
		// Starts at half the native size; for example, 200x100 begins at 100x50.
		bingoWidget.SetDimensions((int)targetSize.x/2, (int)targetSize.y/2);
		
		bingo.SetActive(true);
		
		effect = transform.Find("Effect").gameObject;
		effect.SetActive(true);
		
		interval = 0;
		timeoutInterval = 0;
		
		inBingoPopup = true;
	}

	private IEnumerator BGMReturn() {
		yield return new WaitForSeconds(9f);
		// bingoBonusPopupClose clears isBGMReturn, so the main BGM is not started a second time if
		// the popup has already closed.
		if (isBGMReturn) { SoundManager.Instance.PlayBGM((int)SoundManager.BGMType.MAIN); }
	}

	public bool isComplete()
	{
		// The sheet side comes from the user's mission count. 9 missions give 3, so a bingoType of
		// 9 or above counts as complete; 25 missions give a threshold of 13. The call also stores
		// the matching bonus in bingoBonus.
		float i = Mathf.Sqrt(Common.userData.UserBingoMissionList.Count);

		bingoBonus = Common.masterData.BingoBonusList.Find(s => s.bonusId == userBingo.bonusId);
		
		return bingoBonus.bingoType >= 2*i+3;
	}

	private void bingoPopupRun()
	{
		// Each step adds 5% of the native size. A step that would reach the native size is not
		// applied, so 200x100 stops growing at 190x95 and then holds for timeout seconds.
		if(interval >= expansionInterval)
		{
			float sizeX = bingoWidget.width + expansionSize.x;
			float sizeY = bingoWidget.height + expansionSize.y;
			
			if(sizeX >= targetSize.x && sizeY >= targetSize.y)
			{
				// The hold timer only advances on frames that pass the interval check.
				timeoutInterval += Time.deltaTime;
				
				if(timeoutInterval >= timeout)
				{
					bingo.SetActive(false);

					isBingoPopup = false;
					inBingoPopup = false;

					isBingoBonusPopup = true;
					inBingoBonusPopup = false;

					if(effect)
						effect.SetActive(false);
				}
			}
			else
			{
				bingoWidget.SetDimensions((int)sizeX, (int)sizeY);
			}

			interval = 0;
		}
		else
			interval += Time.deltaTime;
	}

	private void bingoBonusPopupInitialize()
	{
		bonusPopupShow();
		
		isBingoBonusPopup = false;
		inBingoBonusPopup = false;
	}

	public void bingoBonusPopupClose()
	{
		//NOTE: 特殊BGM 音乐的特殊播放结束

		SoundManager.Instance.PlayBGM((int)SoundManager.BGMType.MAIN);
		isBGMReturn = false;
		// Removing the finished bingo and nulling userBingo lets Update pick up the next one.
		userBingos.Remove(userBingo);
		userBingo = null;
		
		if (userBingos.Count > 0)
		{
			isBingoMotion = true;
			inBingoMotion = false;
		}
		else
		{
			//Allow touch UI canvas again
			GuiCameraLayerMaskManager.DrawOut(eventLayerMaskStackId);

			isBingoMotion = false;
			inBingoMotion = false;

			// After the last bingo, a finished sheet clears the stored mission positions and
			// reinitializes the Bingo view.
			if(bingoView.isSheetEnd())
			{
				bingoView.missionPositionMap.Clear();
				bingoView.dataInitialize(false);
			}
		}
	}
}
