/// <summary>
/// Implemented by things a cut can affect; Status lists them among items.
/// </summary>
public interface ICuttable
{
    void Cut(int cutLevel);
}
