/*
 * A viewer that can be shown and hidden, with a hide-on-awake flag.
 */
namespace Common.GUI
{
    public interface IViewer
    {
        bool HideOnAwake { get; }

        void Show();

        void Hide();
    }
}
