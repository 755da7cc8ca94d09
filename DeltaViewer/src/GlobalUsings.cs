// The viewer names the SDK's parameter classes and enums DmvcmGen*; they are the SDK's JalmebexGen*.
global using DmvcmGenBoolean = DaldaRel.JalmebexGenBoolean;
global using DmvcmGenCommand = DaldaRel.JalmebexGenCommand;
global using DmvcmGenEnum = DaldaRel.JalmebexGenEnum;
global using DmvcmGenFloat = DaldaRel.JalmebexGenFloat;
global using DmvcmGenInteger = DaldaRel.JalmebexGenInteger;
global using DmvcmGenString = DaldaRel.JalmebexGenString;
global using DmvcmGenRepresentation = DaldaRel.JalmebexGenRepresentation;
global using DmvcmGenIncMode = DaldaRel.JalmebexGenIncMode;
global using DmvcmGenVisibility = DaldaRel.JalmebexGenVisibility;
