/*
 * Reserve list entry whose bp can be lent to a lineup slot. While lent it is inactive and greyed
 * with colorSelected, and Data reads as null, so canSelect fails and SubBpItem refuses to exchange
 * with it. Hook and the Data setter mark it lent; handing back a bp of the same set reactivates
 * it. OnBind and Bind fill it from list binding and raise OnReserveBpItemDataBind.
 */
using UnityEngine;

public class ReserveBpItem : BpItem, IListItemBinder
{
	private bool active = true;
	private static Color colorSelected = new Color(111.0f / 255, 111.0f / 255, 111.0f / 255);

	public delegate void ReserveBpItemDataBindEventHandler(ReserveBpItem rbi);

	public event ReserveBpItemDataBindEventHandler OnReserveBpItemDataBind;

	public override UserBp Data
	{
		get
		{
			return (active) ? data : null;
		}

		set
		{
			// While a bp is held, only a value of the same set restores it; null or another set
			// just marks it lent and keeps data.
			if (data != null)
			{
				if (value != null && value.bpSetId == data.bpSetId)
				{
					active = true;
					base.Data = value;
					Sprite2D.color = Color.white;
				}
				else
				{
					active = false;
					Sprite2D.color = colorSelected;
				}
			}
			else
			{
				// With no bp held, data stays null; active only chooses the normal or disabled
				// remove sprite in empty.
				active = (value != null);
				empty();
			}
		}
	}

	public bool Active
	{
		get
		{
			return active;
		}
	}

	protected override void empty()
	{
		var btn = (active) ? BpSelect.ButtonSprite.Remove_Normal : BpSelect.ButtonSprite.Remove_Disabled;
		Sprite2D.sprite2D = BpSelect.Inst().GetButtonSprite(btn);
	}

	public override bool canSelect()
	{
		return Data != null;
	}

	public override bool canExchange(BpItem counterpart)
	{
		return !(counterpart is ReserveBpItem);
	}

	public override void Exchange(BpItem counterpart)
	{
		if (counterpart is LineupBpItem)
			(counterpart as LineupBpItem).Exchange(this);
	}

	public override void TweenColorOnPressDown()
	{
		if (data != null && active)
			base.TweenColorOnPressDown();
	}

	public override void TweenColorOnPressUp()
	{
		if (data == null)
			return;
		// Releasing returns a lent entry to the grey tint, not to the normal colour.
		TweenColor.Begin(Sprite2D.gameObject, itemColorTransitionTime, (active) ? itemNormalColor : colorSelected);
	}

	// ▼▼▼▼各种给Binding准备的▼▼▼▼
	public void OnBind(object data)
	{
		this.data = data as UserBp;
		Bind();
	}

	public void Bind()
	{
		if (data != null)
		{
			active = true;
			Sprite2D.color = Color.white;
		}
		else
		{
			active = false;
			Sprite2D.sprite2D = BpSelect.Inst().GetButtonSprite(BpSelect.ButtonSprite.Remove_Disabled);
		}
		UpdateInfo();

		if (OnReserveBpItemDataBind != null)
			OnReserveBpItemDataBind(this);
	}

	public int HookFlag
	{
		get
		{
			if (data != null)
				return data.bpSetId;
			// -1 marks an entry with no bp.
			return -1;
		}
	}

	public void Hook(LineupBpItem lineup)
	{
		// Marks this entry lent and points the lineup slot's ex back at it.
		active = false;
		Sprite2D.color = colorSelected;
		lineup.Hook(this);

	}
	// ▲▲▲▲各种给Binding准备的▲▲▲▲
}
