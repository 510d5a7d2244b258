/// <summary>
/// Chooses which way a binding copies values: both ways, model to view only, or view to model only.
/// </summary>
public enum NguiBindingDirection
{
    TwoWay = 0,
    ModelToViewOnly = 1,
    ViewToModelOnly = 2,
}
