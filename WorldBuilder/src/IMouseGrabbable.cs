/// <summary>
/// A single Release call, with no arguments or result, ends the grab.
/// </summary>
public interface IMouseGrabbable
{
    void Release();
}
