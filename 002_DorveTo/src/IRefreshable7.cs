internal interface IRefreshable7 {
    void Refresh();
}
