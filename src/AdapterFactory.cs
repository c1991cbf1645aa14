/*
 * Holds one shared BaseAdapter, an AppAdapter by default; either Mock overload swaps in a
 * MockAdapter, and every later GetAdapter call returns it, since nothing here restores the
 * default.
 */
using System;

public class AdapterFactory
{
    public interface AdapterAssert
    {
        void AssertSend(BaseCommand command);
        void AssertReceive(BaseCommand command);
    }

    private static BaseAdapter adapter = new AppAdapter();

    public static BaseAdapter GetAdapter()
    {
        return adapter;
    }

    public static void Mock(Action<BaseCommand> assertSend, Action<BaseCommand> assertReceive, BaseCommand mockReceiveCommand)
    {
        adapter = new MockAdapter(assertSend, assertReceive, mockReceiveCommand);
    }

    public static void Mock(string httpData)
    {
        adapter = new MockAdapter(httpData);
    }
}
