/*
 * Splits the assigned text asset into lines on "\n", then splits each line into fields on commas,
 * once when the component awakes.
 */
using UnityEngine;

public class CSVReader : MonoBehaviour {
	public TextAsset file; //csv格納用の変数

	void Awake() {
		string[] LINE_BREAK = {"\n"}; // 改行
		char[] COMM_BREAK = {','}; // カンマ
		string[] strLine = file.text.Split(LINE_BREAK,System.StringSplitOptions.None);
		for(int i = 0; i < strLine.Length;i++) {
			string[] comm = strLine[i].Split(COMM_BREAK);
			for(int k = 0; k < comm.Length;k++) {
			}
		}
	}
}
