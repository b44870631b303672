/*
 * String constants for the bumper tags set on objects.
 */
using UnityEngine;

public class Tags
{
    public const string Bumper = "Bumper";
    
    public const string BadBumper = "Bad Bumper";
    public const string GoldBumper = "Gold Bumper";


}
