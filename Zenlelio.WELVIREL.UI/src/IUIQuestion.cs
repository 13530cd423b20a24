/*
 * Notification that adds question text and an expandable details section with collapsed and
 * expanded labels and a sequence of detail lines.
 */
using System.Collections.Generic;

namespace Zenlelio.WELVIREL.UI
{
    public interface IUIQuestion : IUINotification
    {
        bool IsDetailsExpanded
        {
            get;
        }

        string DetailsCollapsedLabel
        {
            get;
        }

        string DetailsExpandedLabel
        {
            get;
        }

        IEnumerable<string> DetailsExpandedTexts
        {
            get;
        }

        string QuestionText
        {
            get;
        }

    } // interface IUIQuestion

} // namespace Zenlelio.WELVIREL.UI
