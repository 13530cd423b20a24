/*
 * A dialog whose ShowDialog returns a nullable bool, with a free-form Tag for caller data.
 */
namespace Zenlelio.WELVIREL.UI
{
    public interface ICommonDialog
    {
        bool? ShowDialog();
        object Tag { get; set; }
    }
}
