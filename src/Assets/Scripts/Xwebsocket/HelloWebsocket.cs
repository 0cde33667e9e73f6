// The connection to the server: XWebsocket under the names the pages use (one connection).
public class HelloWebsocket : XWebsocket
{
}

/// <summary>
/// Event ids such as _Reconnect, which LaunchPage listens for.
/// </summary>
public class HelloWebsocketEvent : XWebsocketEvent
{
}
