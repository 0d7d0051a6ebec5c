<html>
<head>
<title>fenvozo administration - Configuration archive</title>
<link rel="stylesheet" href="/docs/admin.css">
</head>
<body>
<h1>Configuration archive</h1>
<form method="post" action="/admin">
<input type="hidden" name="form" value="archive_entry">
<div class="error">%error_message%</div>
<input type="hidden" name="key" value="%key%">
<table class="fields">
<tr><td>Timestamp</td><td><input type="text" name="timestamp" value="%timestamp%" size="20"></td></tr>
<tr><td>Directory</td><td><input type="text" name="directory" value="%directory%" size="40"></td></tr>
<tr><td>Description</td><td><input type="text" name="description" value="%description%" size="60"></td></tr>
</table>
<p>
<input type="submit" name="action" value="OK">
<input type="submit" name="action" value="Cancel">
<input type="submit" name="action" value="Help">
</p>
</form>
</body>
</html>
