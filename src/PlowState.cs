/// <summary>
/// The two positions the plow moves between.
/// </summary>
public enum PlowState {
	Back,
	Forward
}
