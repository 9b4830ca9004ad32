/*
 * Registers a fixed table of texts, keyed 0 to 12, with the store when constructed, and handles
 * each send by asking the store to delete the text whose key is the tool kind's numeric value.
 */
using System.Collections.Generic;

internal sealed class CommandHandler : IMessageSender
{
    private readonly ICursorSource textStore;

    public CommandHandler(ICursorSource store)
    {
        textStore = store;
        // Texts are saved in the constructor, so they are in the store before any send can ask for
        // a deletion by key.
        textStore.SaveTexts(CreateTexts());
    }

    System.Threading.Tasks.Task IMessageSender.SendAsync(ToolKind kind)
    {
        return textStore.DeleteText((int)kind);
    }

    private static IDictionary<int, string> CreateTexts()
    {
        var texts = new Dictionary<int, string>();

        // Key 0 has no text; it is stored as null rather than left out.
        texts.Add(0, null);
        texts.Add(3, StringResolver.ResolveString(-1973051443));
        texts.Add(1, StringResolver.ResolveString(-1973051416));
        texts.Add(2, StringResolver.ResolveString(-1973051509));
        texts.Add(4, StringResolver.ResolveString(-1973051479));
        texts.Add(5, StringResolver.ResolveString(-1973051568));
        texts.Add(6, StringResolver.ResolveString(-1973051536));
        texts.Add(7, StringResolver.ResolveString(-1973051617));
        texts.Add(8, StringResolver.ResolveString(-1973051479));
        texts.Add(9, StringResolver.ResolveString(-1973051443));
        texts.Add(10, StringResolver.ResolveString(-1973051599));
        texts.Add(11, StringResolver.ResolveString(-1973055270));
        texts.Add(12, StringResolver.ResolveString(-1973055239));

        return texts;
    }
}
