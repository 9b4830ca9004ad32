/*
 * Holds a connection message's text, button caption and flags for showing the button and warning
 * icon.
 */
namespace DorveTo.Core.WPF.ViewModel.Backstage
{
    class ConnectionMessageDto
    {
        public string MessageText { get; set; }

        public string ButtonHeader { get; set; }

        public bool IsButtonVisible { get; set; }

        public bool IsWarningIconVisible { get; set; }
    }
}
