/*
 * Holds one order record: device identity, position, address parts, note, phone and a pre-booking
 * choice. Clear resets every field to zero, an empty string, false or the current time, and the
 * constructor calls it.
 */
using SQLite;
using System;

public class order_new
{

    public long id;
    public string did;
    public string app_version;
    public int vehicle;
    public int flags_dispatchit;
    public double pos_latitude;
    public double pos_longitude;
    public int pos_accuracy;
    public string odr_poiname;
    public string odr_street;
    public string odr_house_no;
    public string odr_postcode;
    public string odr_city;
    public string odr_note;
    public string odr_phone_no;
    public string dev_platform;
    public string dev_uuid;
    public string odr_time;
    public bool PreBookedSelected { get; set; } = false;
    public DateTime PreBookedTime { get; set; } = DateTime.Now;

    public order_new()
    {
        // Going through clear means no string field starts out null.
        clear();
    }

    public void clear()
    {
        id = 0;
        did = "";
        app_version = "";
        vehicle = 0;
        flags_dispatchit = 0;
        pos_latitude = 0;
        pos_longitude = 0;
        pos_accuracy = 0;
        odr_poiname = "";
        odr_street = "";
        odr_house_no = "";
        odr_postcode = "";
        odr_city = "";
        odr_note = "";
        odr_phone_no = "";
        dev_platform = "";
        dev_uuid = "";
        odr_time = "";

        PreBookedSelected = false;
        // The default time is the moment of construction or of the last clear, not a fixed value.
        PreBookedTime = DateTime.Now;
    }
}
