/// <summary>
/// Holds one task's type, target count, reward and optional extra data. GetKey joins the type name,
/// id, condition and reward, so PassLevel with id 3, condition 10 and reward 50 gives
/// "PassLevel[3,10,50]".
/// </summary>
public class TaskData
{
    public TaskType type;
    public int condition;
    public object userdata;
    public int reward;
    public int taskID;

    public TaskData(int taskID, TaskType type, int condition, int reward,object userdata = null)
    {
        this.taskID = taskID;
        this.type = type;
        this.condition = condition;
        this.reward = reward;
        this.userdata = userdata;
    }

    public string GetKey()
    {
        return string.Format("{0}[{1},{2},{3}]", type.ToString(), taskID, condition, reward);
    }
}
