/*
 * Describes one block of an extended color scale: a settable range with start and end colors, a
 * read-only secondary tick frequency, and property-change notification.
 */
using System;
using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI
{
    public interface IUIColorScaleExItem : INotifyPropertyChanged
    {
        double Range
        {
            get;
            set;
        }

        UIColorData StartColor
        {
            get;
            set;
        }

        UIColorData EndColor
        {
            get;
            set;
        }

        double SecondaryTicksFrequency
        {
            get;
        }

    } // interface IUIColorScaleExItem

} // namespace Zenlelio.WELVIREL.UI
