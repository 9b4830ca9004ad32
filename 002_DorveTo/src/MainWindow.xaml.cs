/*
 * On construction, builds one ScreenCell per screen reported by NativeApi2 and adds it to
 * itemList, making screen 0 the current item. Each cell holds the screen's primary viewport, its
 * list of other viewports, its bounds and its index. Each Viewport pairs the screen's top-left
 * corner with the viewport's own position, its width cast to float and its handle decoded to an
 * int. MatchItem and IsValid accept every input and only switch the default-context flag off or
 * on.
 */
using System.Collections.Generic;
using System.Drawing;

internal sealed class MapLayerLoader : ItemLookupBase
{
    public MapLayerLoader()
    {
        // The screen count is read once before the loop, and index 0 is also passed as the primary
        // flag of its ScreenCell.
        for (int i = NativeApi2.GetScreenCount(), j = 0; j < i; j++)
        {
            NativeApi2.GetScreenInfo(j, out ScreenInfo screenInfo);
            NativeApi2.GetPrimaryViewport(j, out Viewport2 viewport);
            var list = new List<Viewport>();
            int num = NativeApi2.GetViewportCount(j);
            for (int k = 0; k < num; k++)
            {
                NativeApi2.GetViewport(j, k, out Viewport2 viewport2);
                // Only the viewport's width is carried over; its height is not used.
                Viewport item = new Viewport(screenInfo.Left, screenInfo.Top, viewport2.Left, viewport2.Top, ResolveHandle(viewport2.Handle), (float)viewport2.Width);
                list.Add(item);
            }
            Viewport item2 = new Viewport(screenInfo.Left, screenInfo.Top, viewport.Left, viewport.Top, ResolveHandle(viewport.Handle), (float)viewport.Width);
            ScreenCell item3 = new ScreenCell(item2, j == 0, list, GetBounds(screenInfo), j);
            itemList.Add(item3);
            if (j == 0)
            {
                currentItem = item3;
            }
        }
    }

    private int ResolveHandle(uint handle)
    {
        uint input = handle;
        int value;
        uint first;
        uint second;
        uint third;
        uint fourth;
        // Only the decoded value is returned; the bool result and the four other outputs are not
        // read.
        bool result = NativeApi2.DecodeHandle(input, out value, out first, out second, out third, out fourth);
        int result2 = value;
        return result2;
    }

    private Rectangle GetBounds(ScreenInfo screenInfo)
    {
        // For example, a screen at Left -1920, Top 0, 1920 wide and 1080 high gives the rectangle
        // (-1920, 0, 1920, 1080).
        Rectangle result = new Rectangle(x: screenInfo.Left, y: screenInfo.Top, width: screenInfo.Width, height: screenInfo.Height);
        return result;
    }

    public override bool MatchItem(ScreenCell cell, Viewport viewport)
    {
        DefaultSessionFactory.SetUsingDefaultContext(false);
        return true;
    }

    public override bool IsValid(ScreenCell cell)
    {
        DefaultSessionFactory.SetUsingDefaultContext(true);
        return true;
    }
}
