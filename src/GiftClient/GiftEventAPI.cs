using System;
using GiftUnityNetwork;

namespace GiftClient
{
    public class EventFeedsAPIOperation : GiftAPIOperation
    {
        public EventFeedsAPIOperation()
        {
            Path = "/api/event/feeds";
        }
    }

    public class EventFeedsAPInput
    {
    }

    public class EventFeedsAPIOutput
    {
    }

    public class EventUpdateScoreAPIOperation : GiftAPIOperation
    {
        public EventUpdateScoreAPIOperation()
        {
            Path = "/api/event/update_score";
        }
    }

    public class EventUpdateScoreAPInput
    {
        public string event_id;
        public string score_number_part;
        public string score_unit_part;
        public string sub_event_id;
    }

    public class EventUpdateScoreAPIOutput
    {
    }

    /// <summary>
    /// Path stays null until ConfigLeaderBoardPath is called, and the request then goes to the bare
    /// server URL.
    /// </summary>
    public class EventSpecificAPIOperation : GiftAPIOperation
    {
        public void ConfigLeaderBoardPath(string event_id, string sub_event_id)
        {
            // Ids are escaped so a '/' or space stays inside one segment: "e 1" gives
            // "/api/event/info/e%201". A null event_id gives a path ending in "/info/".
            Path = "/api/event/info/" + Uri.EscapeDataString(event_id ?? string.Empty);
            // A null sub_event_id adds no segment; an empty one adds a trailing '/'.
            if (sub_event_id != null)
            {
                Path += "/" + Uri.EscapeDataString(sub_event_id);
            }
        }
    }

    public class EventSpecificAPInput
    {
    }

    public class EventSpecificAPIOutput
    {
    }

    public class LeaderBoardAPIOperation : GiftAPIOperation
    {
        public void ConfigLeaderBoardPath(string event_id, string sub_event_id)
        {
            // Escaped the same way as in EventSpecificAPIOperation.
            Path = "/api/event/leaderboard/" + Uri.EscapeDataString(event_id ?? string.Empty);
            if (sub_event_id != null)
            {
                Path += "/" + Uri.EscapeDataString(sub_event_id);
            }
        }
    }

    public class LeaderBoardAPInput
    {
    }

    public class LeaderBoardAPIOutput
    {
    }
}
