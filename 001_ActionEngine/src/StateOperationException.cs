/*
 * Exception carrying an integer error code for failed state operations. Create takes the code
 * directly, while NotEnoughMoney maps a price type to its currency's code.
 */
using System;

public sealed class StateOperationException : Exception
{
    public static StateOperationException Create(int opError)
    {
        return new StateOperationException
        {
            ErrorCode = opError
        };
    }

    public static StateOperationException NotEnoughMoney(string priceType)
    {
        var exception = new StateOperationException();
        // A price type other than cube or jewel leaves the code at 0.
        int code = 0;
        if (priceType == "cube")
            code = 12;
        else if (priceType == "jewel")
            code = 10;

        exception.ErrorCode = code;
        return exception;
    }

    public StateOperationException()
    {
    }

    public int ErrorCode { get; private set; }
}
