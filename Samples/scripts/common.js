var common = {};
