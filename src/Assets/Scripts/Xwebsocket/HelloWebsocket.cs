// The program's connection to the server is XWebsocket under the program's names (one connection).
public class HelloWebsocket : XWebsocket
{
}

public class HelloWebsocketEvent : XWebsocketEvent
{
}

namespace Hello
{
    public static class HelloWebsocket
    {
    }

    public static class HelloEvent
    {
    }
}
