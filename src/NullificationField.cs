/// <summary>
/// Adds no behaviour of its own; Enable and Disable only forward to the Utility base.
/// </summary>
public class NullificationField : Utility
{
    public override void Enable(bool aInitialEnable)
    {
        base.Enable(aInitialEnable);
    }

    public override void Disable(bool aIsDeath)
    {
        base.Disable(aIsDeath);
    }
}
