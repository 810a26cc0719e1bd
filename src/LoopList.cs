/*
 * Shows a long list with a fixed set of reused rows. Setup captures the first row's position and
 * the row spacing. Each change of Value, whether set directly or read from the scroll bar in
 * Update, calls layout. layout places the n visible items and refills only rows whose item
 * changed.
 */
using System;
using UnityEngine;

/// <summary>
/// 少数の行オブジェクトを使い回して長いリストを表示する．
/// データ k 番目は行 items[k % 行数] が受け持ち，先頭行の位置から k 行分ずらして置く．
/// スクロールバーはこのリストが受け持つ（Suicide でスクロールビューへ返す）．
/// </summary>
public class LoopList : MonoBehaviour
{
	private GameObject[] items;
	private int[] shown;			// 各行が今表示しているデータの番号
	private int total;
	private Vector3 top;			// データ 0 番の位置
	private Vector3 step;			// １行分のずれ
	private UIScrollView scrollView;
	private UIScrollBar scrollBar;
	private Action<Transform, int> fill;
	private float value;

	/// <summary>
	/// items は先頭から順にデータ 0.. を表示済みのもの．fill(行, データ番号) で行を書き換える
	/// </summary>
	public void Setup(GameObject[] items, int total, UIScrollView scrollView, UIScrollBar scrollBar, Action<Transform, int> fill)
	{
		this.items = items;
		this.total = total;
		this.scrollView = scrollView;
		this.scrollBar = scrollBar;
		this.fill = fill;
		this.top = items[0].transform.localPosition;
		// The spacing comes from the first two rows, so at least two rows are required.
		this.step = items[1].transform.localPosition - this.top;
		this.shown = new int[items.Length];
		for (int i = 0; i < items.Length; i++)
		{
			this.shown[i] = i;
		}
		// Runs the first layout from the bar's current position.
		Value = scrollBar.value;
	}

	/// <summary>
	/// 先頭に見えている行のデータ番号
	/// </summary>
	public int CursorUp { get; private set; }

	/// <summary>
	/// スクロール位置 (0: 先頭 〜 1: 末尾)
	/// </summary>
	public float Value
	{
		get { return this.value; }
		set
		{
			// Values outside 0..1 are clamped before being written back to the bar.
			this.value = Mathf.Clamp01(value);
			this.scrollBar.value = this.value;
			layout();
		}
	}

	/// <summary>
	/// スクロールバーを返して自分を消す
	/// </summary>
	public void Suicide()
	{
		// Gives the bar back to the scroll view, then removes only this component.
		this.scrollView.verticalScrollBar = this.scrollBar;
		Destroy(this);
	}

	private void Update()
	{
		// スクロールバーが動かされた
		if (this.scrollBar.value != this.value)
		{
			Value = this.scrollBar.value;
		}
	}

	private void layout()
	{
		int n = this.items.Length;
		// Example: with total 100, 10 rows and value 0.5, CursorUp is round(0.5 × 90) = 45, so
		// items 45 to 54 are shown.
		CursorUp = Mathf.RoundToInt(this.value * (this.total - n));
		for (int k = CursorUp; k < CursorUp + n; k++)
		{
			// Item k always uses row k % n. Item 45 goes to row 5 at top + step × 45.
			int i = k % n;
			Transform t = this.items[i].transform;
			t.localPosition = this.top + this.step * k;
			// Only rows whose item changed are refilled, so scrolling by one item refills one row.
			if (this.shown[i] != k)
			{
				this.shown[i] = k;
				this.fill(t, k);
			}
		}
	}
}
