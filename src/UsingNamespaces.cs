// Namespaces named only by using directives; nothing is declared in them.
namespace Settings
{
}

namespace Tools
{
}

namespace QuestEnums
{
}

namespace ParseUtil
{
}

namespace GraphMod
{
}

namespace FunctionalConditionMachine
{
}
