/*
 * Stand-in for the ACI master library acim_sapphire.dll: the same emulated ACI link as acim_pinky.c
 * (see there), built a second time under this library's name.
 */
#include "acim_pinky.c"
