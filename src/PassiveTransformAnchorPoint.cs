/// <summary>
/// 自分からは動かない TransformAnchorPoint．位置を変えた側が Check を呼んだときだけ，
/// 付いてくる点を動かす．
/// </summary>
public class PassiveTransformAnchorPoint : TransformAnchorPoint
{
	protected override void LateUpdate()
	{
	}

	public void Check()
	{
		propagate();
	}
}
