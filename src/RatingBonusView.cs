/*
 * Shows rating bonus progress for each area as a scrollable list, plus a detail window for one
 * area's completion bonus. Show rebuilds the list from the user's normal and hard areas, and
 * optionally from event areas of running events. Each row's two buttons are mapped to the row's
 * area id, and ShowDetail reads UIButton.current to look that id up. Opening either window claims
 * a layer with clenchLayer. Closing releases it, except when MainClose leaves for the event stage
 * select, where the layer stack is dumped instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class RatingBonusView: WindowCluster {
	private const string areaItemPrefabPath = "Prefabs/MyPage/AreaItem";

	private GameObject areaItem;
	private Window list, detail;
	private GameObject[] areaItems;
	/// <summary>
	/// Maps each row's detail button and the row button itself to the area id, so the single shared
	/// ShowDetail delegate can tell which row was clicked.
	/// </summary>
	private Dictionary<UIButton,int> areaButtonLinks = new Dictionary<UIButton,int>();
	private Sprite[] itemSprites;
	private bool includeEventArea;

	static RatingBonusView()
	{
		UniversalConstants.PrefabIndex[typeof(RatingBonusView)]="Prefabs/UI/RatingBonus";
	}

	public static RatingBonusView Inst()
	{
		return Get<RatingBonusView>();
	}

	private void Awake()
	{
		areaItem=Resources.Load<GameObject>(areaItemPrefabPath);

		Transform tr=transform;
		list=new Window(this,transform.Find("AreaList"));
		detail=new Window(this,transform.Find("BonusDetail"));

		tr=list.Transform;
		UIButton btn=tr.Find("Button_Close").GetComponent<UIButton>();
		btn.onClick.Add(new EventDelegate(MainClose));

		tr=detail.Transform;
		btn=tr.Find("Button_Close").GetComponent<UIButton>();
		btn.onClick.Add(new EventDelegate(DetailClose));

		itemSprites=Resources.LoadAll<Sprite>("Sprites/cult_ITEMS");
	}

	private void generateContents()
	{
		// Rows from an earlier Show are destroyed and the links cleared, so a rebuild never adds a
		// button key twice.
		if(areaItems!=null){
			foreach(GameObject go in areaItems)Destroy(go);
		}
		areaButtonLinks.Clear();

		Transform parentTr=list.Transform.Find("ClippingPanel");
		LinearSpawner linearSpawner=parentTr.GetComponent<LinearSpawner>();
		UIScrollView scrollView=parentTr.GetComponent<UIScrollView>();

		List<UserArea> uaList=new List<UserArea>();
		uaList.AddRange(Common.userData.UserAreaList);
		uaList.AddRange(Common.userData.UserHardAreaList);

		if(includeEventArea){
			List<int> eventIds=new List<int>();
			// Only events that are released and currently inside their start/end window count, so
			// areas of other events are left out.
			foreach(DataEvent de in Common.masterData.EventList)if(de.releaseState>0&&TimeZone.IsValidBetween(de.startAt,de.endAt))eventIds.Add(de.eventId);

			uaList.AddRange(Common.userData.UserEventAreaList.FindAll(ua=>{
				DataArea da=Common.masterData.GetDataArea(ua.areaId);
				return eventIds.Contains(da.eventId);
			}));
			uaList.Sort((ua1,ua2)=>{
				DataArea da1=Common.masterData.EventAreaList.Find(s=>s.areaId==ua1.areaId);
				DataArea da2=Common.masterData.EventAreaList.Find(s=>s.areaId==ua2.areaId);
				// Areas not found in the event area list use 0xff0000 in place of an id. For
				// normal area 3 against event area 100, the result is 0xff0000-100+3-100, which is
				// positive, so the normal area sorts later.
				int ea1=da1==null?0xff0000:da1.areaId;
				int ea2=da2==null?0xff0000:da2.areaId;
				return ea1-ea2+ua1.areaId-ua2.areaId;
			});
		} else {
			uaList.Sort((ua1,ua2)=>ua1.areaId-ua2.areaId);
		}

		EventDelegate del=new EventDelegate(ShowDetail);
		int count=uaList.Count;
		// More than six rows move the spawner origin 8 units left: 7 areas give x = -8, and 6 give
		// 0.
		linearSpawner.ori.x=count<=6?0:-8;
		areaItems=linearSpawner.Spawn(areaItem,count);
		for(int i=0;i<count;i++){
			UserArea ua=uaList[i];
			DataArea da=Common.masterData.GetDataArea(ua.areaId);

			parentTr=areaItems[i].transform;
			UILabel lbl_name=parentTr.Find("Label_Name").GetComponent<UILabel>();
			UILabel lbl_got=parentTr.Find("Label_Got").GetComponent<UILabel>();
			UILabel lbl_total=parentTr.Find("Label_Total").GetComponent<UILabel>();
			UIButton btn_detail=parentTr.Find("Button_Detail").GetComponent<UIButton>();
			UIButton btn_item=parentTr.GetComponent<UIButton>();
			GameObject spr_complete=parentTr.Find("Sprite_Complete").gameObject;

			lbl_name.text=da.name;
			lbl_got.text=ua.count.ToString();
			lbl_total.text=ua.num.ToString();
			btn_detail.onClick.Add(del);
			btn_item.onClick.Add(del);
			spr_complete.SetActive(ua.count>=ua.num);
			areaButtonLinks.Add(btn_detail,ua.areaId);
			areaButtonLinks.Add(btn_item,ua.areaId);

			// Drags that start on a row's buttons are passed to the scroll view, so the list still
			// scrolls.
			btn_detail.GetComponent<UIDragScrollView>().scrollView=scrollView;
			btn_item.GetComponent<UIDragScrollView>().scrollView=scrollView;
		}
		scrollView.ResetPosition();
	}

	public void Show(bool includeEventArea=false)
	{
		this.includeEventArea=includeEventArea;
		list.GameObject.SetActive(true);
		generateContents();
		clenchLayer(list);
		list.Show();

		FlyingMessage.Push(Localization.Get("FlyingMsgRatingBonus").ToString());
	}

	public void MainClose()
	{
		// A non-null TransferFromStageSelect value sends the player back to EventStageSelect with
		// a dumped layer stack, instead of hiding the list.
		string returnScene=Common.instance.getShared<string>("TransferFromStageSelect");
		if(returnScene!=null){
			GuiCameraLayerMaskManager.Dump();
			Common.instance.sceneChanger.start("EventStageSelect",true);
			return;
		}

		FlyingMessage.Retrieve();
		releaseLayer();
		list.Hide();
		if(string.IsNullOrEmpty(returnScene)){
			HeadQuarterFullpack.Inst().Show();
		}
	}

	public void ShowDetail()
	{
		int areaId=areaButtonLinks[UIButton.current];
		DataArea da=Common.masterData.GetDataArea(areaId);

		// find area complete bonus from master data
		bool isEvent01=false;
		List<DataAreaCompleteBonus> dacbList;
		// The bonus is searched in the normal, hard and event lists in that order. If none has it,
		// the detail window is not opened.
		DataAreaCompleteBonus dacb=(dacbList=Common.masterData.AreaCompleteBonusList).Find(n=>n.areaCompleteBonusId==da.areaCompleteBonusId);
		if(dacb==null)dacb=(dacbList=Common.masterData.HardAreaCompleteBonusList).Find(n=>n.areaCompleteBonusId==da.areaCompleteBonusId);
		if(dacb==null){
			dacb=(dacbList=Common.masterData.EventAreaCompleteBonusList).Find(n=>n.areaCompleteBonusId==da.areaCompleteBonusId);
			if(dacb==null)return;
			isEvent01=da.eventId==1;
		}

		Transform parentTr=detail.Transform;
		UIWidget targetWidget=null;
		string message=string.Empty;
		UISprite spr_common=parentTr.Find("Sprite_Common").GetComponent<UISprite>();
		UI2DSprite spr_item=parentTr.Find("Sprite2D_Item").GetComponent<UI2DSprite>();
		UI2DSprite spr_bp=parentTr.Find("Sprite2D_BP").GetComponent<UI2DSprite>();
		spr_common.gameObject.SetActive(false);
		spr_item.gameObject.SetActive(false);
		spr_bp.gameObject.SetActive(false);
		string fmtMessage=Localization.Get("AreaBonusDescription");
		// Type 4 shows an item icon and name, and type 5 shows a BP set's "00" sprite and name.
		// Any other type indexes burstTypeNames, so 2 gives Heart.
		if(dacb.bonusType==4){ // ItemBonus
			spr_item.sprite2D=System.Array.Find(itemSprites,s=>s.name==UniversalConstants.ItemIcon[dacb.bonus]);
			DataItem di=Common.masterData.ItemList.Find(n=>n.itemId==dacb.bonus);
			message=string.Format(fmtMessage,di.name,dacb.bonusNum);
			targetWidget=spr_item;
		} else if(dacb.bonusType==5){ // BpBonus
			Sprite[] sprites=Resources.LoadAll<Sprite>(UniversalConstants.GetBpTexturePath(dacb.bonus));
			spr_bp.sprite2D=System.Array.Find(sprites,s=>s.name=="00");
			DataBpSet dbs=Common.masterData.BpSetList.Find(n=>n.bpSetId==dacb.bonus);
			message=dbs.name;
			targetWidget=spr_bp;
		} else {
			string[] burstTypeNames={string.Empty,"Crystal","Heart","Gold"};
			string bn=burstTypeNames[dacb.bonusType];
			spr_common.spriteName=UniversalConstants.StatusSprites[bn];
			spr_common.MakePixelPerfect();
			message=string.Format(fmtMessage,Localization.Get(bn),dacb.bonusNum);
			targetWidget=spr_common;
		}
		if(isEvent01){
			spr_item.sprite2D=Resources.Load<Sprite>("Sprites/cult_ITEM_Event1");
			targetWidget=spr_item;
		}

		List<UserArea> uaList=new List<UserArea>();
		uaList.AddRange(Common.userData.UserAreaList);
		uaList.AddRange(Common.userData.UserHardAreaList);
		uaList.AddRange(Common.userData.UserEventAreaList);
		UserArea ua=uaList.Find(s=>s.areaId==areaId);
		// The icon is tinted black until the area is complete, and white once count reaches num.
		targetWidget.color=ua.count<ua.num?Color.black:Color.white;
		targetWidget.gameObject.SetActive(true);
		parentTr.Find("Label_Event01Sp").gameObject.SetActive(isEvent01&&EventInfo.GetDefaultEventInfo().EventId==1&&ua.count>=ua.num);

		UILabel lbl_area=parentTr.Find("Label_Area").GetComponent<UILabel>();
		lbl_area.text=string.Format(Localization.Get("AreaBonusTitle"),da.type==DataArea.Type.Normal?da.areaId.ToString():string.Empty,da.name);
		UILabel lbl_message=parentTr.Find("Label_Message").GetComponent<UILabel>();
		// Before completion the message shows what remains: num 10 with count 7 gives 3.
		lbl_message.text=ua.count>=ua.num?message:string.Format(Localization.Get("AreaBonusProgress"),ua.num-ua.count);

		clenchLayer(detail);
		detail.Show();
	}
	
	/// <summary>
	/// Hides the detail window and releases the layer claimed in ShowDetail.
	/// </summary>
	public void DetailClose()
	{
		detail.Hide();
		releaseLayer();
	}
}
