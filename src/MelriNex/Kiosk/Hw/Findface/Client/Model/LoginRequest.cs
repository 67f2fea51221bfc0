/*
 * Plain data types for login and statistics exchanges. LoginRequest builds a kiosk identity from
 * hotel and kiosk ids, LoginResponse carries a user record and token, and StatsResponse nests
 * counter objects by category. The lowercase, underscored property names stand as written, so a
 * serializer using default naming emits them unchanged.
 */
namespace MelriNex.Kiosk.Hw.Findface.Client.Model
{
    public class LoginRequest
    {
        /// <summary>
        /// The setter is public, so uuid can be reassigned after construction and then no longer
        /// match device_info.
        /// </summary>
        public string uuid { get; set; }
        /// <summary>
        /// Only the constructor assigns this, because the setter is private.
        /// </summary>
        public Device_Info device_info { get; private set; }

        /// <summary>
        /// Both ids feed uuid and device_info, so the two agree at construction; for example,
        /// hotelId 12 and kioskId 3 give "SmartCheckInKiosk_12_3".
        /// </summary>
        public LoginRequest(long hotelId, long kioskId)
        {
            uuid = "SmartCheckInKiosk_" + hotelId + "_" + kioskId;
            device_info = new()
            {
                hotelId = hotelId,
                kioskId = kioskId
            };
        }
    }

    public class Device_Info
    {
        public long hotelId { get; set; }
        public long kioskId { get; set; }
    };

    public class LoginResponse
    {
        public User user { get; set; }
        public string token { get; set; }
    }

    public class User
    {
        public int id { get; set; }
        public bool active { get; set; }
        public DateTime created_date { get; set; }
        public int[] groups { get; set; }
        public DateTime modified_date { get; set; }
        public string[] permissions { get; set; }
        public string real_name { get; set; }
        public string name { get; set; }
        public string comment { get; set; }
        public int primary_group { get; set; }
        public string language { get; set; }
        public bool has_face { get; set; }
    }

    /// <summary>
    /// Each section is a separate reference-typed object and stays null unless assigned.
    /// </summary>
    public class StatsResponse
    {
        public Face_Events face_events { get; set; }
        public Body_Events body_events { get; set; }
        public Car_Events car_events { get; set; }
        public Episodes episodes { get; set; }
        public Cards cards { get; set; }
        public Cameras cameras { get; set; }
    }

    public class Face_Events
    {
        public int total { get; set; }
        public int matched { get; set; }
    }

    public class Body_Events
    {
        public int total { get; set; }
        public int matched { get; set; }
    }

    public class Car_Events
    {
        public int total { get; set; }
        public int matched { get; set; }
    }

    public class Episodes
    {
        public Human human { get; set; }
        public Car car { get; set; }
    }

    public class Human
    {
        public int total { get; set; }
        public int matched { get; set; }
    }

    public class Car
    {
        public int total { get; set; }
        public int matched { get; set; }
    }

    /// <summary>
    /// Card counters track total and active, whereas event and episode counters track total and
    /// matched.
    /// </summary>
    public class Cards
    {
        public HumanCards human { get; set; }
        public CarCards car { get; set; }
    }

    public class HumanCards
    {
        public int total { get; set; }
        public int active { get; set; }
    }

    public class CarCards
    {
        public int total { get; set; }
        public int active { get; set; }
    }

    /// <summary>
    /// No code here checks that active, disabled and failed add up to total.
    /// </summary>
    public class Cameras
    {
        public int total { get; set; }
        public int active { get; set; }
        public int disabled { get; set; }
        public int failed { get; set; }
    }
}
