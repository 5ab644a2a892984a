/*
 * Contract for menu content that can be shown and hidden on demand.
 */
namespace GarriNia
{
    public interface IMenuContent
    {
        void Show();
        void Hide();
    }
}
