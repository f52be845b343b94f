/*
 * Models one agenda entry of a meeting room and builds a list of such entries from a JSON array.
 * The entry holds start and end values as strings, a MeetingRoom reference, and display style
 * settings such as colours, font sizes and a WPF FontFamily. convertJsonToList walks the array in
 * order and copies each key that is present into a new entry. It then attaches a fresh MeetingRoom
 * built from the room passed in. The style fields, agendaDateTime and isMultipleRoom are never set
 * by the conversion, so they keep their defaults until other code assigns them.
 */
using System.Collections.Generic;
using System.Json;
using System.Windows;
using System.Windows.Media;

namespace Brivevex.Models
{
    public class MeetingRoomAgenda
    {
        public int id { get; set; }
        public string uuid { get; set; }
        public string title { get; set; }
        public string subtitle { get; set; }
        public string startdatetime { get; set; }
        public string startdate { get; set; }
        public string starttime { get; set; }
        public string enddatetime { get; set; }
        public string enddate { get; set; }
        public string endtime { get; set; }
        public MeetingRoom meetingRoom { get; set; }
        public string agendaDateTime { get; set; }
        public bool isMultipleRoom { get; set; }
        /// <summary>
        /// The style fields from here down stay null, 0 or false after convertJsonToList.
        /// </summary>
        public string roomColor { get; set; }
        public string roomBGColor { get; set; }
        public int roomFontSize { get; set; }
        public string titleColor { get; set; }
        public int titleFontSize { get; set; }
        public string subtitleColor { get; set; }
        public int subtitleFontSize { get; set; }
        public string dateColor { get; set; }
        public int dateFontSize { get; set; }
        public string dividerColor { get; set; }
        public FontFamily fontFamily { get; set; }

        /// <summary>
        /// Both arguments must be non-null, since Count and the room's fields are read directly. An
        /// empty array gives an empty list. The output keeps the order of the array.
        /// </summary>
        public static List<MeetingRoomAgenda> convertJsonToList(JsonArray agendaArray, MeetingRoom room)
        {
            List<MeetingRoomAgenda> list = new List<MeetingRoomAgenda>();
            for (int i = 0; i < agendaArray.Count; i++)
            {
                MeetingRoomAgenda agenda = new MeetingRoomAgenda();
                // A missing key leaves its field at the default, so {"title":"Standup"} gives id
                // 0, title "Standup" and null for every other string field.
                if (agendaArray[i].ContainsKey("id")) agenda.id = (int)agendaArray[i]["id"];
                if (agendaArray[i].ContainsKey("uuid")) agenda.uuid = (string)agendaArray[i]["uuid"];
                if (agendaArray[i].ContainsKey("title")) agenda.title = (string)agendaArray[i]["title"];
                if (agendaArray[i].ContainsKey("subtitle")) agenda.subtitle = (string)agendaArray[i]["subtitle"];
                if (agendaArray[i].ContainsKey("startdatetime")) agenda.startdatetime = (string)agendaArray[i]["startdatetime"];
                if (agendaArray[i].ContainsKey("startdate")) agenda.startdate = (string)agendaArray[i]["startdate"];
                if (agendaArray[i].ContainsKey("starttime")) agenda.starttime = (string)agendaArray[i]["starttime"];
                if (agendaArray[i].ContainsKey("enddatetime")) agenda.enddatetime = (string)agendaArray[i]["enddatetime"];
                if (agendaArray[i].ContainsKey("enddate")) agenda.enddate = (string)agendaArray[i]["enddate"];
                if (agendaArray[i].ContainsKey("endtime")) agenda.endtime = (string)agendaArray[i]["endtime"];


                // Each entry gets its own MeetingRoom instance, so changing one entry's room
                // touches neither the argument nor the other entries. Only id, uuid, name and
                // description are copied.
                MeetingRoom meetingRoom = new MeetingRoom();
                meetingRoom.id = room.id;
                meetingRoom.uuid = room.uuid;
                meetingRoom.name = room.name;
                meetingRoom.description = room.description;
                agenda.meetingRoom = meetingRoom;
                list.Add(agenda);
            }
            return list;
        }

        
    }
}
