public struct FEntityTween{
	public int tweenId; // id of the tween in the tweenList
	public TweenProperty property; // which property of the sprite is the tween applied to
}
