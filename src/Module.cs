// Stand-in for the product's hidden strings: every Module.bv/bw/bx/bz/ca call reads one of them by
// its id. None is decoded here; each call returns a stable placeholder naming the id, "#" + id.
internal static class Module
{
    internal static T bv<T>(int id)
    {
        return Placeholder<T>(id);
    }

    internal static T bw<T>(int id)
    {
        return Placeholder<T>(id);
    }

    internal static T bx<T>(int id)
    {
        return Placeholder<T>(id);
    }

    internal static T bz<T>(int id)
    {
        return Placeholder<T>(id);
    }

    internal static T ca<T>(int id)
    {
        return Placeholder<T>(id);
    }

    private static T Placeholder<T>(int id)
    {
        return (T)(object)("#" + id);
    }
}
