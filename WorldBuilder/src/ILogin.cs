/// <summary>
/// Reports login state, starts a login, logs out, and gives IsLoggedInParameterKey.
/// </summary>
public interface ILogin
{
    bool IsLoggedIn { get; }
    void StartLogin();
    void Logout();
    string IsLoggedInParameterKey { get; }
}
