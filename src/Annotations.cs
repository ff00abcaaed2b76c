namespace FFT.Annotations
{
    // The project's code annotations. The files import this namespace but use none of its
    // attributes yet, so it holds none.
}
