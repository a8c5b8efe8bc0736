/*
 * Routes named messages. ExecuteCommand first runs the one command registered under the name, then
 * hands the same message to every view registered for it. Commands and views are kept in separate
 * maps owned by a lazily created singleton, so a name may have a command, views, both or neither;
 * a name with neither does nothing.
 */
using System.Collections.Generic;

public interface IMessage
{
    string Name { get; }
    object Body { get; }
}

public class Message : IMessage
{
    public string Name { get; private set; }
    public object Body { get; private set; }

    public Message(string name, object body = null)
    {
        Name = name;
        Body = body;
    }
}

public interface IView
{
    void OnMessage(IMessage message);
}

public interface ICommand
{
    void Execute(IMessage message);
}

public class Controller
{
    private static Controller _instance;
    public static Controller Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new Controller();
            }
            return _instance;
        }
    }

    private readonly Dictionary<string, ICommand> m_CommandMap = new Dictionary<string, ICommand>();
    private readonly Dictionary<string, List<IView>> m_ViewCmdMap = new Dictionary<string, List<IView>>();

    public void RegisterCommand(string name, ICommand command)
    {
        // A second registration under the same name replaces the first command.
        m_CommandMap[name] = command;
    }

    public void RegisterViewCommand(IView view, string[] names)
    {
        foreach (string name in names)
        {
            List<IView> views;
            if (!m_ViewCmdMap.TryGetValue(name, out views))
            {
                views = new List<IView>();
                m_ViewCmdMap.Add(name, views);
            }
            // Duplicate registrations of one view for a name are ignored, so the view receives
            // each message once.
            if (!views.Contains(view))
            {
                views.Add(view);
            }
        }
    }

    public void ExecuteCommand(IMessage message)
    {
        ICommand command;
        // The command runs before any view sees the message.
        if (m_CommandMap.TryGetValue(message.Name, out command))
        {
            command.Execute(message);
        }
        List<IView> views;
        if (m_ViewCmdMap.TryGetValue(message.Name, out views))
        {
            // a view may register while the message is delivered
            foreach (IView view in views.ToArray())
            {
                view.OnMessage(message);
            }
        }
    }
}
