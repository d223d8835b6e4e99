/// <summary>
/// Contract for types that load and save their own data themselves.
/// </summary>
public interface IFileData
{
    void LoadData();
    void SaveData();
}
