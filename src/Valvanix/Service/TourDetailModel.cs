// Own model of one line of a tournament's details (the tournament model keeps a list of them).
namespace Valvanix.Service
{
    public class TourDetailModel
    {
    }
}
