public delegate void SessionEventHandler(
    SessionEvent sessionEvent);
