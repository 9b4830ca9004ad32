/// <summary>
/// Records which kind of input control is meant and the value that goes with it: an axis keeps an
/// index, a button keeps a number, and a hat keeps a control id and a direction. Each getter reads
/// its nullable field with .Value, so calling a getter whose field the chosen constructor did not
/// set throws InvalidOperationException.
/// </summary>
internal struct DisplayTag {
    private int? number;
    private int? index;
    private ControlId? key;
    private HatDirection? extra;
    private DisplayKind kind;
    public DisplayTag(bool a, int b) {
        this = default (DisplayTag);
        if (a) {
            SetKind(DisplayKind.Axis);
            SetIndex(b);
            return;
        }
        SetKind(DisplayKind.Button);
        SetNumber(b);
    }
    public DisplayTag(ControlId a, HatDirection b) {
        this = default (DisplayTag);
        SetKind(DisplayKind.Hat);
        SetKey(a);
        extra = b;
    }
    public DisplayKind GetKind() {
        return kind;
    }
    private void SetKind(DisplayKind a) {
        kind = a;
    }
    public int GetIndex() {
        return index.Value;
    }
    private void SetIndex(int a) {
        index = a;
    }
    public int GetNumber() {
        return number.Value;
    }
    private void SetNumber(int a) {
        number = a;
    }
    public ControlId GetKey() {
        return key.Value;
    }
    private void SetKey(ControlId a) {
        key = a;
    }
    public HatDirection GetExtra() {
        return extra.Value;
    }
    private void SetExtra(HatDirection a) {
        extra = a;
    }
}
