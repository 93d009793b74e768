/*
 * A shared no-op Action, reused instead of allocating a new empty lambda.
 */
using System;

namespace Util
{
    public static class Lambdas
    {
        public static readonly Action EMPTY_ACTION = () => { };
    }
}
