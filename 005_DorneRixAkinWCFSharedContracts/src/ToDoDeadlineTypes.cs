namespace DorneRix.Akin.WCFSharedContracts
{
    public enum ToDoDeadlineTypes
    {
        None = 0,
        Today = 1,
        Tomorrow = 2,
        ThisWeek = 3,
        NextWeek = 4,
        ThisMonth = 5,
        SpecificDateTime = 6,
        Overdue = 7,
        Unscheduled = 8
    }
}
