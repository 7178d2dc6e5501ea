/*
 * Declares FBLogin as an empty static class that imports the Facebook Unity SDK.
 */
using Facebook.Unity;

namespace Robot
{
    public static class FBLogin
    {

    }
}
