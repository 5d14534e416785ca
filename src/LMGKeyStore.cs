/// <summary>
/// Singleton component holding one string key, which stays empty until something assigns it.
/// </summary>
public class LMGKeyStore : MonoSingleton<LMGKeyStore>
{
    public string SlideCarKey = string.Empty;
}
