/// <summary>
/// Chooses whether a binding's first value comes from the model or from the view.
/// </summary>
public enum NguiBindingInitialValue
{
    TakeFromModel = 0,
    TakeFromView = 1,
}
