using System.Collections.Generic;
using System.Json;

namespace Brivevex.Models
{
    /// <summary>
    /// A meeting room and its agendas; the LAYOUT values are the block's "layout" setting.
    /// </summary>
    public class MeetingRoom
    {
        public static readonly string LAYOUT_SINGLE_COLUMN = "single_column";
        public static readonly string LAYOUT_MULTI_COLUMN = "multi_column";
        public static readonly string LAYOUT_SINGLE_AGENDA = "single_agenda";

        public int id { get; set; }
        public string uuid { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public List<MeetingRoomAgenda> agendas { get; set; }

        public static List<MeetingRoom> convertJsonToList(JsonArray roomArray)
        {
            List<MeetingRoom> list = new List<MeetingRoom>();
            for (int i = 0; i < roomArray.Count; i++)
            {
                MeetingRoom room = new MeetingRoom();
                if (roomArray[i].ContainsKey("id")) room.id = (int)roomArray[i]["id"];
                if (roomArray[i].ContainsKey("uuid")) room.uuid = (string)roomArray[i]["uuid"];
                if (roomArray[i].ContainsKey("name")) room.name = (string)roomArray[i]["name"];
                if (roomArray[i].ContainsKey("description")) room.description = (string)roomArray[i]["description"];
                room.agendas = roomArray[i].ContainsKey("agendas") ? MeetingRoomAgenda.convertJsonToList((JsonArray)roomArray[i]["agendas"], room) : new List<MeetingRoomAgenda>();
                list.Add(room);
            }
            return list;
        }
    }
}
