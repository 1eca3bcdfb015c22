/*
 * Declares ArmsDao, a class with no members, alongside a SQLite import.
 */
using Mono.Data.Sqlite;


public class ArmsDao
{

}
