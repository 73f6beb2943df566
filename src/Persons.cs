namespace TalraFen
{
    public class Persons
    {
    }

    public class Person
    {
    }

    public class Photo
    {
    }
}
