/*
 * Shape state: active and hidden flags with a stream of active changes, material, color, opacity
 * and visibility setters, and text content. It also exposes raw mesh buffers: ushort indices,
 * float positions, normals and UVs, and byte colors and bytes. Color is the toolkit type.
 */
using System;
using System.Collections.Generic;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

internal interface IShapeProperties
{
    IObservable<bool> ActiveChanges();

    bool IsActive();

    bool IsHidden();

    Vector34 GetMaterial();

    void SetContent(List<HslTextParseResult> items);

    void SetMaterial(Vector34 material);

    void SetColor(Color color);

    void SetOpacity(float opacity);

    void SetVisible(bool visible);

    int GetIndex();

    ushort[] GetIndices();

    float[] GetPositions();

    byte[] GetColors();

    float[] GetNormals();

    float[] GetUVs();

    byte[] GetBytes();
}
