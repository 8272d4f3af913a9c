// Stand-in for LitJson's IJsonWrapper: the value holder a WrapperFactory creates (JsonData is one).
namespace LitJson
{
    public interface IJsonWrapper
    {
    }
}
