/// <summary>
/// Login or Logout; the default value 0 is Login.
/// </summary>
public enum UserLoginState
{
    Login,
    Logout
}
