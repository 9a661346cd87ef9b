/*
 * Tracks a flag that starts hidden and changes only through Show and Hide; Visible is read-only.
 */
namespace miteRen.Common.Models;

public class ShortcutVisibility
{
    private bool isVisible { get; set; } = false;

    public bool Visible { get { return isVisible; } }

    public void Show() { isVisible = true; }
    public void Hide() { isVisible = false; }
}
