/*
 * Exposes the location and rotation stored in the element's property collection as typed
 * accessors. Getters cast the stored values, so those properties must hold a Vector32 and a
 * Quaternion.
 */
using DorveTo.Core.Common.Domain.Property;
using DorveTo.Core.Engine.Domain.Navigation;

internal sealed class PositionedItem : ElementBase, PositionItem, IPropertyProvider
{
    public PositionedItem(params ItemProperty[] properties) : base(properties)
    {
    }

    public Position Position
    {
        get
        {
            // A new Position is built from the current properties on every read, so later setter
            // calls are reflected in the next read.
            return new Position(this.GetLocation(), this.GetRotation());
        }
    }

    public Vector32 GetLocation()
    {
        return (Vector32)this.GetProperties()[PropertyType.Location].Value;
    }

    public void SetLocation(Vector32 value)
    {
        this.GetProperties()[PropertyType.Location].Value = value;
    }

    public Quaternion GetRotation()
    {
        return (Quaternion)this.GetProperties()[PropertyType.Rotation].Value;
    }

    public void SetRotation(Quaternion value)
    {
        this.GetProperties()[PropertyType.Rotation].Value = value;
    }

    public override System.Type GetValueType()
    {
        return typeof(PositionItem);
    }

    protected override void Accept(ItemVisitor2 seedWorksBase)
    {
        seedWorksBase.Visit(this);
    }
}
