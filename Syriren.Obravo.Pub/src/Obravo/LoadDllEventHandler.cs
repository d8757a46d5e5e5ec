/*
 * Declares two delegate types receiving a sender plus LoadDllEventArgs or LoadDllListEventArgs.
 */
namespace Syriren.Obravo
{
    public delegate void LoadDllEventHandler(object sender, LoadDllEventArgs e);
    public delegate void LoadDllListEventHandler(object sender, LoadDllListEventArgs e);
}
