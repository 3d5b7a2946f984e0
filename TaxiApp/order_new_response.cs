/*
 * Holds an id, a code and a text, reset to zero and empty on construction.
 */
using SQLite;

public class order_new_response
{
    public long id;
    public int r_code;
    public string r_text;

    public order_new_response()
    {
        clear();
    }

    public void clear()
    {
        id = 0;
        r_code = 0;
        r_text = "";
    }
}
