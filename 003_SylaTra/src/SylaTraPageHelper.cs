using System.Windows;

namespace SylaTra
{
}
