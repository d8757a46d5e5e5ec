/*
 * Two-method contract for anything that can be shown and hidden.
 */
namespace Syriren
{
    public interface IShowHide
    {
        void Show();
        void Hide();
    }
}
