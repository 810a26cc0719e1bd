/*
 * Helpers over BP master and user data: loading a set's sprite sheet as an ordered list, picking a
 * level's DataBp for a set, looking up a set's skill, and finding the in-use user BP and its
 * highest unlocked level. Level 1 is the plain state, so level 2 maps to the lv1 fields and to the
 * first DataBp entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// BPクラス
/// </summary>
public static class BPUtility
{
	/// <summary>
	/// BPスプライトリストの取得
	/// </summary>
	public static IList<Sprite> GetBPSpriteList(int bpSetId)
	{
		IList<Sprite> bpSpriteList = new List<Sprite>();		
		
		Sprite[] BPspriteArray = Resources.LoadAll<Sprite>("Textures/BP/BP" + bpSetId);
		
		// Names are copied out so Array.IndexOf can find each sprite by name.
		string[] spriteNameArray = new string[BPspriteArray.Length];
		
		for(int i = 0; i < spriteNameArray.Length; i ++)
		{
			spriteNameArray[i] = BPspriteArray[i].name;	
		}
		
		// Lv1 is normal
		for(int i = 0; i < 8; i ++)
		{
			Sprite sprite = new Sprite();
			string s = i.ToString("D1");
			sprite = BPspriteArray[Array.IndexOf(spriteNameArray, s)];
			
			bpSpriteList.Add(sprite);
		}
		
		// 0 is unregistered friend 
		// 1 is friend
		for(int i = 0; i < 2; i ++)
		{
			Sprite sprite = new Sprite();
			// D2 makes the names "00" and "01", which become entries 8 and 9.
			string s = i.ToString("D2");
			sprite = BPspriteArray[Array.IndexOf(spriteNameArray, s)];
			
			bpSpriteList.Add(sprite);
		}
		
		return bpSpriteList;
	}
	
	/// <summary>
	/// BPsetIdとレベル指定からBPデータ取得
	/// </summary>
	public static DataBp GetDataBpByBpSetId(int bpSetId, int level)
	{	
		int bp_id = 0;
		
		var dataBpSet = Common.masterData.GetDataBpSet(bpSetId);
		
		switch(level)
		{
		case 2:
			bp_id = dataBpSet.lv1BpId;
			break;
			
		case 3:
			bp_id = dataBpSet.lv2BpId;
			break;
			
		case 4:
			bp_id = dataBpSet.lv3BpId;
			break;
			
		case 5:
			bp_id = dataBpSet.lv4BpId;
			break;
			
		case 6:
			bp_id = dataBpSet.lv5BpId;
			break;
			
		case 7:
			bp_id = dataBpSet.lv6BpId;
			break;
			
		default:
			break;
		}
		
		UserBp bpDate = Common.userData.UserBpList.Find(s => s.bpSetId == bpSetId);
		
		// Valid levels run from 2 to dataBps.Length + 1: with 6 entries, level 7 reads index 5 and
		// level 8 returns null. An unowned set also returns null.
		if(bpDate == null || level < 2 || level > bpDate.dataBps.Length + 1)
		{
			return null;
		}
		
		DataBp dataBp = bpDate.dataBps[level - 2];
		
		return dataBp;
	}
	
	public static DataBpSkill GetDataBpSkillBySetId(int bpSetId)
	{
		int skillId = Common.masterData.GetDataBpSet(bpSetId).skillId;
		return Common.masterData.GetDataBpSkill(skillId);
	}
	
	public static UserBp GetCurrentUserBp()
	{
		// Throws if no user BP has useFlag 1, and returns the first when several do.
		return Common.userData.UserBpList.First(n => n.useFlag == 1);
	}

	public static int GetUserBpMaxLv()
	{
		UserBp userBpDate = BPUtility.GetCurrentUserBp();
		int count = userBpDate.count;
		DataBpSet bpSetDate = Common.masterData.GetDataBpSet(userBpDate.bpSetId);
		
		int max_lv = 1;
		
		// Checked from the highest level down, so the first level that is unlocked and has a
		// nonzero BP id wins. With count 12, lv6Unlock 20, lv5Unlock 10 and lv5BpId set, the
		// result is 6; with nothing unlocked it is 1.
		if( count >= bpSetDate.lv6Unlock && bpSetDate.lv6BpId != 0)
		{
			max_lv = 7;
		}
		else if( count >= bpSetDate.lv5Unlock && bpSetDate.lv5BpId != 0)
		{
			max_lv = 6;
		}
		else if(count >= bpSetDate.lv4Unlock && bpSetDate.lv4BpId != 0)
		{
			max_lv = 5;
		}
		else if(count >= bpSetDate.lv3Unlock && bpSetDate.lv3BpId != 0)
		{
			max_lv = 4;
		}
		else if(count >= bpSetDate.lv2Unlock && bpSetDate.lv2BpId != 0)
		{
			max_lv = 3;
		}
		else if(count >= bpSetDate.lv1Unlock && bpSetDate.lv1BpId != 0)
		{
			max_lv = 2;
		}
		
		Debug.Log("max_lv : " + max_lv);
		
		return max_lv;
	}
}
