/*
 * Contract exposing a settable Expression string and an Evaluate method returning Object.
 */
using System;

namespace Quabemex.Eval
{
    public interface IExpression
    {
        String   Expression
        {
            get;
            set;
        }

        Object Evaluate();
    }
}
