/*
 * Class with only an empty public constructor and no other members.
 */
using LitJson;
using Mono.Data.Sqlite;

public class WeaponDao
{
	public WeaponDao ()
	{
	}

}
