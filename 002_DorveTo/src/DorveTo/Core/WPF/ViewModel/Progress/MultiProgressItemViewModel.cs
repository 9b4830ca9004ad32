/*
 * Holds one entry of a multi-part progress display: a fixed description and a changeable message
 * and progress, whose setters raise change notifications through PostSharp's NotifyPropertyChanged
 * aspect.
 */
using PostSharp.Patterns.Model;

using System;
using System.Windows.Media;

namespace DorveTo.Core.WPF.ViewModel.Progress
{
    [NotifyPropertyChanged]
    internal partial class MultiProgressItemViewModel
    {
        /// <summary>
        /// Ctor.
        /// </summary>
        public MultiProgressItemViewModel(string description,double progress)
        {
           Description = description;
           Progress = progress; 
        }

        public string Description { get; }

        public string Message { get; set; }

        /// <summary>
        /// Stored unchecked; the constructor and setter accept any double.
        /// </summary>
        public double Progress { get; set; }

        public ImageSource ImageSource { get; }

    }
}
