// Stand-in for the host's event types (the maker's C++/CLI bridge ClrInterface, not served). Written from
// 002's BrarenixLoader: an action event carries its action type and the host's data as strings.
using System.Collections.Specialized;

namespace ClrInterface
{
    public class ClrEvent
    {
    }

    public class ClrActionEvent : ClrEvent
    {
        public enum ActionType { ILogicActionStart }

        private readonly ActionType actionType;
        private readonly StringCollection inData;

        public ClrActionEvent(ActionType actionType, StringCollection inData)
        {
            this.actionType = actionType;
            this.inData = inData;
        }

        public ActionType GetActionType() { return actionType; }
        public StringCollection GetInData() { return inData; }
    }
}
