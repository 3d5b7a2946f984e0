/// <summary>
/// Plain data holders: each class exposes public get/set properties, and its constructor starts
/// every string as empty, every bool as false and every int as zero, so a new instance has no null
/// members. No class holds logic or refers to another.
/// </summary>
public class dev_verify_request
{
  public string app_version { get; set; }
  public string dev_uuid { get; set; }
  public bool b_sms_sent { get; set; }
  public string phone_no { get; set; }

  public dev_verify_request()
  {
    this.app_version = "";
    this.dev_uuid = "";
    this.b_sms_sent = false;
    this.phone_no = "";
  }
};

public class dev_verify_response
{
  public string dev_uuid { get; set; }
  public bool b_pending { get; set; }
  public bool b_verified { get; set; }
  public string s_message { get; set; }

  /// <summary>
  /// A new response reports neither pending nor verified until a caller sets those flags.
  /// </summary>
  public dev_verify_response()
  {
    this.dev_uuid = "";
    this.b_pending = false;
    this.b_verified = false;
    this.s_message = "";
  }
};

public class rgc_street
{
  public int id { get; set; }
  public string street { get; set; }

  public rgc_street()
  {
    this.id = 0;
    this.street = "";
  }
};

public class rgc_address
{
  public int id { get; set; }
  public string street { get; set; }
  public string house_no { get; set; }
  public string country { get; set; }
  public string postcode { get; set; }
  public string city { get; set; }
  /// <summary>
  /// Plain int, defaulting to zero; nothing in these classes fills it in.
  /// </summary>
  public int distance { get; set; }

  public rgc_address()
  {
    this.id = 0;
    this.street = "";
    this.house_no = "";
    this.country = "";
    this.postcode = "";
    this.city = "";
    this.distance = 0;
  }
};

public class rgc_postcode
{
  public int id { get; set; }
  public string postcode { get; set; }
  public string city { get; set; }

  public rgc_postcode()
  {
    this.id = 0;
    this.postcode = "";
    this.city = "";
  }
};
