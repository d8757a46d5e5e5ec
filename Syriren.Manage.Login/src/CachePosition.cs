/*
 * Lists where something may be cached: nowhere, isolated storage or cookies.
 */
namespace Syriren.Manage.Login
{
    public enum CachePosition
    {
        None,
        IsolatedStorage,
        Cookies,
    }
}
