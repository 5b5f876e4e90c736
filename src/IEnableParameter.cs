/*
 * Lets a parameter user register for enable-state notifications.
 */
using Lornevia.CommonAndInterfaces.ManagedInterfaces;

namespace Lornevia.MenuManagement
{
    public interface IEnableParameter
    {
        void Advice(IParameterUser parameterUser);
    }
}
